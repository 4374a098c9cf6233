// Stand-in for the activity-security business classes: activities, activity categories (a tree with left/right set
// numbers), roles and the category-activity, role-activity and role-category links, read and written through the
// Sage.Business.AOF entity-service stand-in's tables.
using System;
using System.Collections.Generic;
using System.Data;
using Sage.Business.AOF;

namespace Sage.Business.Security
{
    public class ActivityClass
    {
        public const string ActivityColumnName = "ActivityName";
        public const string AlternateActivityIdentifier = "AlternateActivityId";

        public string ActivityId = Guid.NewGuid().ToString();
        public string ActivityName, AlternateActivityId, DisplayName, Description;

        public static DataTable GetActivities(IEntityService ies)
        {
            return ((EntityService)ies).GetTable("Activities");
        }

        public void LoadValues(DataRow row)
        {
            ActivityId = row["ActivityId"].ToString();
            ActivityName = row[ActivityColumnName].ToString();
            AlternateActivityId = row[AlternateActivityIdentifier].ToString();
            DisplayName = row["DisplayName"].ToString();
            Description = row["Description"].ToString();
        }

        public void SaveValues(DataRow row)
        {
            row["ActivityId"] = ActivityId;
            row[ActivityColumnName] = ActivityName;
            row[AlternateActivityIdentifier] = AlternateActivityId;
            row["DisplayName"] = DisplayName;
            row["Description"] = Description;
        }
    }

    public class ActivityCategoryClass
    {
        public const string ParentActivityCategoryIdentifier = "ParentActivityCategoryId";
        public const string ActivityCategoryNameColumn = "ActivityCategoryName";
        public const string RightNumColumnName = "RightNumber";

        public string ActivityCategoryId = Guid.NewGuid().ToString();
        public string ActivityCategoryName, DisplayName, Description, ParentActivityCategoryId;
        public bool Displayed, Tracked;
        public short RelativeOrdering;
        public int LeftNumber, RightNumber;

        public static DataTable GetActivityCategories(IEntityService ies)
        {
            return ((EntityService)ies).GetTable("ActivityCategories");
        }

        /// <summary>The categories below the given one, at any depth.</summary>
        public static DataTable GetAllSubCategories(IEntityService ies, string id)
        {
            DataTable table = GetActivityCategories(ies);
            List<string> below = new List<string>();
            below.Add(id);
            for (int i = 0; i < below.Count; i++)
                foreach (DataRow row in table.Select(ParentActivityCategoryIdentifier + "='" + below[i] + "'"))
                    below.Add(row["ActivityCategoryId"].ToString());
            foreach (DataRow row in table.Select())
                if (!below.Contains(row["ActivityCategoryId"].ToString()) || row["ActivityCategoryId"].ToString() == id)
                    table.Rows.Remove(row);
            return table;
        }

        public static string GetIdFromName(IEntityService ies, string name)
        {
            DataRow[] rows = GetActivityCategories(ies).Select(ActivityCategoryNameColumn + "='" + name.Replace("'", "''") + "'");
            return rows.Length == 0 ? "" : rows[0]["ActivityCategoryId"].ToString();
        }

        /// <summary>Numbers the category and its sub-tree in nested-set order (children by relative ordering),
        /// starting at <paramref name="next"/>, or at the category's own left number when it is 0, and saves them.</summary>
        public static void RecomputeLeftRightSetNumbers(IEntityService ies, string id, ref int next)
        {
            DataTable table = GetActivityCategories(ies);
            DataRow[] root = table.Select("ActivityCategoryId='" + id + "'");
            if (root.Length == 0)
                return;
            if (next == 0)
                next = (int)root[0]["LeftNumber"];
            Number(table, root[0], ref next);
            ies.UpdateEntity(table.DataSet);
        }

        static void Number(DataTable table, DataRow row, ref int next)
        {
            row["LeftNumber"] = next++;
            foreach (DataRow child in table.Select(ParentActivityCategoryIdentifier + "='" + row["ActivityCategoryId"] + "'", "RelativeOrdering, LeftNumber"))
                Number(table, child, ref next);
            row["RightNumber"] = next++;
        }

        public void LoadValues(DataRow row)
        {
            ActivityCategoryId = row["ActivityCategoryId"].ToString();
            ActivityCategoryName = row[ActivityCategoryNameColumn].ToString();
            DisplayName = row["DisplayName"].ToString();
            Description = row["Description"].ToString();
            ParentActivityCategoryId = row[ParentActivityCategoryIdentifier].ToString();
            Displayed = (bool)row["Displayed"];
            Tracked = (bool)row["Tracked"];
            RelativeOrdering = (short)row["RelativeOrdering"];
            LeftNumber = (int)row["LeftNumber"];
            RightNumber = (int)row[RightNumColumnName];
        }

        public void SaveValues(DataRow row)
        {
            row["ActivityCategoryId"] = ActivityCategoryId;
            row[ActivityCategoryNameColumn] = ActivityCategoryName;
            row["DisplayName"] = DisplayName;
            row["Description"] = Description;
            row[ParentActivityCategoryIdentifier] = ParentActivityCategoryId;
            row["Displayed"] = Displayed;
            row["Tracked"] = Tracked;
            row["RelativeOrdering"] = RelativeOrdering;
            row["LeftNumber"] = LeftNumber;
            row[RightNumColumnName] = RightNumber;
        }
    }

    /// <summary>A link table of parent and child ids.</summary>
    public abstract class RelationClass
    {
        readonly string table, parent, child;
        IEntityService ies;

        protected RelationClass(string table, string parent, string child)
        {
            this.table = table;
            this.parent = parent;
            this.child = child;
        }

        public void SetEntityService(IEntityService ies)
        {
            this.ies = ies;
        }

        /// <summary>The links of one parent.</summary>
        public DataTable GetAssociations(string parentId)
        {
            DataTable links = ((EntityService)ies).GetTable(table);
            foreach (DataRow row in links.Select(parent + "<>'" + parentId + "'"))
                links.Rows.Remove(row);
            return links;
        }

        public string ParentColumnName() { return parent; }

        public string ChildColumnName() { return child; }

        public bool AssociationExists(string parentId, string childId, DataTable links)
        {
            return links.Rows.Find(new object[] { parentId, childId }) != null;
        }

        public void AddAssociation(string parentId, string childId, DataTable links)
        {
            links.Rows.Add(parentId, childId);
        }
    }

    public class CategoryActivityRelationClass : RelationClass
    {
        public CategoryActivityRelationClass() : base("CategoryActivities", "ActivityCategoryId", "ActivityId") { }

        public static DataTable GetAssociations(IEntityService ies)
        {
            return ((EntityService)ies).GetTable("CategoryActivities");
        }
    }

    public class RoleActivityRelationClass : RelationClass
    {
        public RoleActivityRelationClass() : base("RoleActivities", "RoleId", "ActivityId") { }
    }

    public class RoleCategoryRelationClass : RelationClass
    {
        public RoleCategoryRelationClass() : base("RoleCategories", "RoleId", "ActivityCategoryId") { }
    }

    public static class RoleClass
    {
        public static string GetIdFromName(IEntityService ies, string name)
        {
            DataRow[] rows = ((EntityService)ies).GetTable("Roles").Select("RoleName='" + name.Replace("'", "''") + "'");
            return rows.Length == 0 ? "" : rows[0]["RoleId"].ToString();
        }
    }

    public static partial class SecurityServices
    {
        /// <summary>The stand-in reads its tables afresh each time: there is no cache to refresh.</summary>
        public static void ForceCacheRefresh() { }
    }

    public class ActivityCategoryServices
    {
        public IEntityService EntityService;
        public DataTable CachedCategoryActivities;
        string id;

        /// <summary>Selects the category and caches its category-activity links.</summary>
        public void GetActivityCategory(string id)
        {
            this.id = id;
            CachedCategoryActivities = CategoryActivityRelationClass.GetAssociations(EntityService);
            foreach (DataRow row in CachedCategoryActivities.Select("ActivityCategoryId<>'" + id + "'"))
                CachedCategoryActivities.Rows.Remove(row);
        }

        /// <summary>Deletes the selected category with its links to activities and roles.</summary>
        public void DeleteActivityCategory()
        {
            EntityService service = (EntityService)EntityService;
            service.Delete("CategoryActivities", "ActivityCategoryId", id);
            service.Delete("RoleCategories", "ActivityCategoryId", id);
            service.Delete("ActivityCategories", "ActivityCategoryId", id);
        }
    }

    public class ActivityServices
    {
        public IEntityService EntityService;
        string id;

        public void GetActivityById(string id)
        {
            this.id = id;
        }

        /// <summary>Deletes the selected activity with its links to categories and roles.</summary>
        public void DeleteActivity()
        {
            EntityService service = (EntityService)EntityService;
            service.Delete("CategoryActivities", "ActivityId", id);
            service.Delete("RoleActivities", "ActivityId", id);
            service.Delete("Activities", "ActivityId", id);
        }
    }
}
