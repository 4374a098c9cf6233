namespace Sage.Business.Reporting
{
    using Sage.Business.AOF;
    using Sage.Business.Security;
    using Sage.Logging;
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using System.Text.RegularExpressions;

    public class SecuritySynchronizer
    {
        /// <summary>
        /// Synchronizes the security model with the installed inquiries for the specified application.
        /// </summary>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        public static void SynchronizeInquiries(string sAppAbbr)
        {
            // If an application abbreviation is not specified, just exit. This could happen
            // if we don't support the application; i.e. Banking Inquiries.
            if (string.IsNullOrEmpty(sAppAbbr))
                return;

            // Get the entity service and activity tables
            IEntityService ies = GetEntityService();
            DataTable dtActivities = GetActivities(ies);
            DataTable dtCategories = GetActivityCategories(ies);

            // Determine what the next left set number is in the tree of categories.
            int iLeftSetNumber = NextLeftNum(dtCategories);
            string sParentCategoryId = InquiriesCategoryId(sAppAbbr);

            // First hide any categories under the parent that may have previously been created.
            // Any categories found that should be shown will be marked as so as we go.
            HideExistingCategories(sParentCategoryId, dtCategories);

            // Create the Design Provider object
            InqDesignProvider p = new InqDesignProvider();
            p.AddNoEISApp("AB");
            p.AddNoEISApp("FS");

            // Create the collection of inquires for this provided application.
            IDesignInfoCollection designInfoCollection = p.DesignsFromAppAbbreviation(sAppAbbr);

            // Create the activities for each inquiry already installed in the system.
            StringCollection newActivities = CreateActivities(
                dtActivities,
                dtCategories,
                sAppAbbr,
                designInfoCollection,
                5010,
                "Inquiry",
                sParentCategoryId,
                ref iLeftSetNumber);

            // Save the results
            ies.UpdateEntity(dtActivities.DataSet);
            ies.UpdateEntity(dtCategories.DataSet);
            SecurityServices.ForceCacheRefresh();

            // Now delete the old hidden activity categories if any
            DeleteHiddenActivityCategory(sParentCategoryId);

            // Now associate all the activities to their respective categories
            DataTable dtAssociations = CategoryActivityRelationClass.GetAssociations(ies);
            AssociateActivities(dtActivities, dtCategories, dtAssociations, newActivities);

            // Save the associations
            ies.UpdateEntity(dtAssociations.DataSet);

            // Recompute all the left and right set numbers
            RecomputeActivityCategories();

            // Finally, associate all activities to the Administrator role to make
            // sure that new activities are accessible to Administrators.

            // Get the Role class information
            string sRoleId = ApplicationAdminId();
            RoleActivityRelationClass raClass = new RoleActivityRelationClass();
            raClass.SetEntityService(ies);
            DataTable dtRoleActivities = raClass.GetAssociations(sRoleId);
            RoleCategoryRelationClass rcClass = new RoleCategoryRelationClass();
            rcClass.SetEntityService(ies);
            DataTable dtRoleCategories = rcClass.GetAssociations(sRoleId);

            // Associate all activities created to the administrator role
            AssociateAdministrator(sRoleId,
                dtActivities,
                dtRoleActivities,
                dtCategories,
                dtRoleCategories,
                newActivities);

            // Save the associations
            ies.UpdateEntity(dtRoleActivities.DataSet);
            ies.UpdateEntity(dtRoleCategories.DataSet);
            SecurityServices.ForceCacheRefresh();
        }

        /// <summary>
        /// Synchronizes the specified application abbreviation.
        /// </summary>
        /// <param name="sAppAbbr">
        /// The specified application abbreviation.
        /// </param>
        public static void SynchronizeReports(string sAppAbbr)
        {
            // If an application abbreviation is not specified, just exit. This could happen
            // if we don't support the application; i.e. Banking Reports.
            if (string.IsNullOrEmpty(sAppAbbr))
                return;

            // Get the entity service and activity tables
            IEntityService ies = GetEntityService();
            DataTable dtActivities = GetActivities(ies);
            DataTable dtCategories = GetActivityCategories(ies);

            // Determine what the next left set number is in the tree of categories.
            int iLeftSetNumber = NextLeftNum(dtCategories);
            string sParentCategoryId = ReportsCategoryId(sAppAbbr);

            // First hide any categories under the parent that may have previously been created.
            // Any categories found that should be shown will be marked as so as we go.
            HideExistingCategories(sParentCategoryId, dtCategories);

            // Create the Design Provider object
            MnuDesignProvider p = new MnuDesignProvider();
            p.AddNoEISApp("AB");

            // Create the collection of reports for this provided application.
            IDesignInfoCollection designInfoCollection = p.DesignsFromAppAbbreviation(sAppAbbr);

            // Create the activities for each report already installed in the system.
            StringCollection newActivities = CreateActivities(
                dtActivities,
                dtCategories,
                sAppAbbr,
                designInfoCollection,
                6010,
                "Reports",
                sParentCategoryId,
                ref iLeftSetNumber);

            // Save the results
            ies.UpdateEntity(dtActivities.DataSet);
            ies.UpdateEntity(dtCategories.DataSet);
            SecurityServices.ForceCacheRefresh();

            // Now delete the old hidden activity categories if any
            DeleteHiddenActivityCategory(sParentCategoryId);

            // Now associate all the activities to their respective categories
            DataTable dtAssociations = CategoryActivityRelationClass.GetAssociations(ies);
            AssociateActivities(dtActivities, dtCategories, dtAssociations, newActivities);

            // Save the associations
            ies.UpdateEntity(dtAssociations.DataSet);

            // Recompute all the left and right set numbers
            RecomputeActivityCategories();

            // Finally, associate all activities to the Administrator role to make
            // sure that new activities are accessible to Administrators.

            // Get the Role class information
            string sRoleId = ApplicationAdminId();
            RoleActivityRelationClass raClass = new RoleActivityRelationClass();
            raClass.SetEntityService(ies);
            DataTable dtRoleActivities = raClass.GetAssociations(sRoleId);
            RoleCategoryRelationClass rcClass = new RoleCategoryRelationClass();
            rcClass.SetEntityService(ies);
            DataTable dtRoleCategories = rcClass.GetAssociations(sRoleId);

            // Associate all activities created to the administrator role
            AssociateAdministrator(sRoleId,
                dtActivities,
                dtRoleActivities,
                dtCategories,
                dtRoleCategories,
                newActivities);

            // Save the associations
            ies.UpdateEntity(dtRoleActivities.DataSet);
            ies.UpdateEntity(dtRoleCategories.DataSet);
            SecurityServices.ForceCacheRefresh();
        }

        /// <summary>
        /// Synchronizes all the provided reports
        /// </summary>
        public static void SynchronizeReports()
        {
            // Get the entity service and activity tables
            IEntityService ies = GetEntityService();
            DataTable dtActivities = GetActivities(ies);
            DataTable dtCategories = GetActivityCategories(ies);

            // Determine what the next left set number is in the tree of categories.
            int iLeftSetNumber = NextLeftNum(dtCategories);

            // Create a collection to hold the names of the activities per application
            System.Collections.Generic.List<System.Collections.Specialized.StringCollection> collNewActivities
                = new System.Collections.Generic.List<System.Collections.Specialized.StringCollection>();

            // Create the Design Provider object
            MnuDesignProvider p = new MnuDesignProvider();
            p.AddNoEISApp("AB");

            // We work through all the installed reports for each application
            IAppDesignInfoCollection[] designInfoDefs = p.InstalledDesigns();
            string[] sParentCategoryIds = new string[designInfoDefs.GetLength(0)];
            int iIndex = 0;

            foreach (IAppDesignInfoCollection designInfo in designInfoDefs)
            {
                // Determine the parent category Id for this application for all of its reports
                string sParentCategoryId = ReportsCategoryId(designInfo.AppAbbrev);
                sParentCategoryIds[iIndex++] = sParentCategoryId;

                // Hide any categories under the parent that may have previously been created.
                // Any categories found that should be shown will be marked as so as we go.
                HideExistingCategories(sParentCategoryId, dtCategories);

                // Create the activities for each report already installed in the system for this app.
                // Gather the new activities in a collection
                collNewActivities.Add(
                    CreateActivities(
                        dtActivities,
                        dtCategories,
                        designInfo.AppAbbrev,
                        designInfo.DesignInfoCollection,
                        6010,
                        "Reports",
                        sParentCategoryId,
                        ref iLeftSetNumber));
            }

            // Save the results
            ies.UpdateEntity(dtActivities.DataSet);
            ies.UpdateEntity(dtCategories.DataSet);
            SecurityServices.ForceCacheRefresh();

            // Now delete the old hidden activity categories if any for each category
            foreach (string sParentCategoryId in sParentCategoryIds)
            {
                DeleteHiddenActivityCategory(sParentCategoryId);
            }

            // Now associate all the activities to their respective categories for each app
            DataTable dtAssociations = CategoryActivityRelationClass.GetAssociations(ies);
            foreach (StringCollection scActivities in collNewActivities)
            {
                AssociateActivities(dtActivities, dtCategories, dtAssociations, scActivities);
            }

            // Save the associations
            ies.UpdateEntity(dtAssociations.DataSet);

            // Recompute all the left and right set numbers
            RecomputeActivityCategories();

            // Finally, associate all activities to the Administrator role to make
            // sure that new activities are accessible to Administrators.

            // Get the Role class information
            string sRoleId = ApplicationAdminId();
            RoleActivityRelationClass raClass = new RoleActivityRelationClass();
            raClass.SetEntityService(ies);
            DataTable dtRoleActivities = raClass.GetAssociations(sRoleId);
            RoleCategoryRelationClass rcClass = new RoleCategoryRelationClass();
            rcClass.SetEntityService(ies);
            DataTable dtRoleCategories = rcClass.GetAssociations(sRoleId);

            // Associate all activities created to the administrator role for each app
            foreach (StringCollection scActivities in collNewActivities)
            {
                AssociateAdministrator(sRoleId,
                    dtActivities,
                    dtRoleActivities,
                    dtCategories,
                    dtRoleCategories,
                    scActivities);
            }

            // Save the associations
            ies.UpdateEntity(dtRoleActivities.DataSet);
            ies.UpdateEntity(dtRoleCategories.DataSet);
            SecurityServices.ForceCacheRefresh();
        }

        /// <summary>
        /// Synchronizes all the installed inquieries
        /// </summary>
        public static void SynchronizeInquiries()
        {
            // Get the entity service and activity tables
            IEntityService ies = GetEntityService();
            DataTable dtActivities = GetActivities(ies);
            DataTable dtCategories = GetActivityCategories(ies);

            // Determine what the next left set number is in the tree of categories.
            int iLeftSetNumber = NextLeftNum(dtCategories);

            // Create a collection to hold the names of the activities per application
            System.Collections.Generic.List<System.Collections.Specialized.StringCollection> collNewActivities
                = new System.Collections.Generic.List<System.Collections.Specialized.StringCollection>();

            // Create the Design Provider object
            InqDesignProvider p = new InqDesignProvider();
            p.AddNoEISApp("AB");
            p.AddNoEISApp("FS");

            // We work through all the installed reports for each application
            IAppDesignInfoCollection[] designInfoDefs = p.InstalledDesigns();
            string[] sParentCategoryIds = new string[designInfoDefs.GetLength(0)];
            int iIndex = 0;

            foreach (IAppDesignInfoCollection designInfo in designInfoDefs)
            {
                // Determine the parent category Id for this application for all of its reports
                string sParentCategoryId = InquiriesCategoryId(designInfo.AppAbbrev);
                sParentCategoryIds[iIndex++] = sParentCategoryId;

                // Hide any categories under the parent that may have previously been created.
                // Any categories found that should be shown will be marked as so as we go.
                HideExistingCategories(sParentCategoryId, dtCategories);

                // Create the activities for each report already installed in the system for this app.
                // Gather the new activities in a collection
                collNewActivities.Add(
                    CreateActivities(
                        dtActivities,
                        dtCategories,
                        designInfo.AppAbbrev,
                        designInfo.DesignInfoCollection,
                        5010,
                        "Inquiry",
                        sParentCategoryId,
                        ref iLeftSetNumber));
            }

            // Save the results
            ies.UpdateEntity(dtActivities.DataSet);
            ies.UpdateEntity(dtCategories.DataSet);
            SecurityServices.ForceCacheRefresh();

            // Now delete the old hidden activity categories if any for each category
            foreach (string sParentCategoryId in sParentCategoryIds)
            {
                DeleteHiddenActivityCategory(sParentCategoryId);
            }

            // Now associate all the activities to their respective categories for each app
            DataTable dtAssociations = CategoryActivityRelationClass.GetAssociations(ies);
            foreach (StringCollection scActivities in collNewActivities)
            {
                AssociateActivities(dtActivities, dtCategories, dtAssociations, scActivities);
            }

            // Save the associations
            ies.UpdateEntity(dtAssociations.DataSet);

            // Recompute all the left and right set numbers
            RecomputeActivityCategories();

            // Finally, associate all activities to the Administrator role to make
            // sure that new activities are accessible to Administrators.

            // Get the Role class information
            string sRoleId = ApplicationAdminId();
            RoleActivityRelationClass raClass = new RoleActivityRelationClass();
            raClass.SetEntityService(ies);
            DataTable dtRoleActivities = raClass.GetAssociations(sRoleId);
            RoleCategoryRelationClass rcClass = new RoleCategoryRelationClass();
            rcClass.SetEntityService(ies);
            DataTable dtRoleCategories = rcClass.GetAssociations(sRoleId);

            // Associate all activities created to the administrator role for each app
            foreach (StringCollection scActivities in collNewActivities)
            {
                AssociateAdministrator(sRoleId,
                    dtActivities,
                    dtRoleActivities,
                    dtCategories,
                    dtRoleCategories,
                    scActivities);
            }

            // Save the associations
            ies.UpdateEntity(dtRoleActivities.DataSet);
            ies.UpdateEntity(dtRoleCategories.DataSet);
            SecurityServices.ForceCacheRefresh();
        }

        internal static IEntityService GetEntityService()
        {
            return Sage.Business.AOF.EntityServiceFactory.Create(SessionFactoryLoader.GetSession());
        }

        internal static DataTable GetActivities(IEntityService ies)
        {
            return ActivityClass.GetActivities(ies);
        }

        internal static DataTable GetActivityCategories(IEntityService ies)
        {
            return ActivityCategoryClass.GetActivityCategories(ies);
        }

        /// <summary>
        /// Reports and inquiries are placed into a category under the parent category
        /// created per application; e.g. 'CI Reports' under 'Reports and Inquiries'
        /// </summary>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        /// <returns>The category name of the parent report/inquiry category per application.</returns>
        internal static string ReportsCategoryId(string sAppAbbr)
        {
            return ActivityCategoryClass.GetIdFromName(GetEntityService(),
                sAppAbbr + " Reports");
        }

        /// <summary>
        /// Reports and inquiries are placed into a category under the parent category
        /// created per application; e.g. 'CI Inquiries' under 'Reports and Inquiries'
        /// </summary>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        /// <returns>The category name of the parent report/inquiry category per application.</returns>
        internal static string InquiriesCategoryId(string sAppAbbr)
        {
            return ActivityCategoryClass.GetIdFromName(GetEntityService(),
                sAppAbbr + " Inquiries");
        }

        /// <summary>
        /// All applications have this top-level parent 
        /// ('Reports and Inquiries') in the category tree.
        /// </summary>
        /// <returns>The category Id of the 'Reports and Inquiries' category</returns>
        internal static string ReportsAndInquiriesCategoryId()
        {
            return ActivityCategoryClass.GetIdFromName(GetEntityService(),
                "Reports and Inquiries");
        }

        internal static string ApplicationAdminId()
        {
            return RoleClass.GetIdFromName(
                GetEntityService(),
                Sage.ActivitySecurity.MINOVIO.SecurityConstants.ApplicationAdministratorRole);
        }

        internal static string ActivityName(string sAppAbbr, string sEntity, string sTitle)
        {
            string sEntityTitle = sTitle;
            if (sEntity.Equals("Reports"))
                sEntityTitle = string.Format("{0}{1}", sTitle, ".Report");
            else if (sEntity.Equals("Inquiry"))
                sEntityTitle = string.Format("{0}{1}", sTitle, ".Inq");
            return sAppAbbr + " - " + sEntityTitle;
        }

        internal static string ActivityCategoryName(string sAppAbbr, string sEntity, string sTitle)
        {
            return ActivityName(sAppAbbr, sEntity, sTitle);
        }

        /// <summary>
        /// Finds the next left set number based on the maximum right set
        /// number found in the table.
        /// </summary>
        /// <param name="dtActivityCategories">The table of activity categories.</param>
        /// <returns>The next left set number.</returns>
        internal static int NextLeftNum(DataTable dtActivityCategories)
        {
            DataRow[] foundRows =
                dtActivityCategories.Select(
                ActivityCategoryClass.RightNumColumnName +
                "=Max(" + ActivityCategoryClass.RightNumColumnName + ")");
            if (foundRows != null && 1 == foundRows.Length)
            {
                ActivityCategoryClass bannerAPCategory = new ActivityCategoryClass();
                bannerAPCategory.LoadValues(foundRows[0]);
                return bannerAPCategory.RightNumber + 1;
            }
            return 1;
        }

        /// <summary>
        /// Creates the activities.
        /// </summary>
        /// <param name="dtActivities">The table of new or existing activities.</param>
        /// <param name="dtActivityCategories">The table of new or existing activity categories.</param>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        /// <param name="designCollection">Collection of the reports/inquiries to create in the activity table.</param>
        /// <param name="iTaskStartId">The design/task ID to begin the activity with.</param>
        /// <param name="sEntity">The entity which is either a report or inquiry.</param>
        /// <param name="sParentActivityCategoryId">The parent activity category name.</param>
        /// <param name="iRunningLeftNumber">The left number of the activity category.</param>
        /// <returns>
        /// 	The names of the newly created activities.
        /// </returns>
        internal static StringCollection CreateActivities(
            DataTable dtActivities,
            DataTable dtActivityCategories,
            string sAppAbbr,
            IDesignInfoCollection designCollection,
            short iTaskStartId,
            string sEntity,
            string sParentActivityCategoryId,
            ref int iRunningLeftNumber)
        {
            // Use a collection to return the created activities
            StringCollection scCreatedActivities = new StringCollection();

            // Create another collection to gather the processed sub-menus
            StringCollection scSubMenus = new StringCollection();

            short iTaskId = iTaskStartId;
            for (int index = 0; index < designCollection.Count; index++)
            {
                // See if the inquiry has a sub-menu option
                string sSubMenu = designCollection[index].SubMenu;
                if (!string.IsNullOrEmpty(sSubMenu) && scSubMenus.Contains(sSubMenu))
                    continue;

                // Unfortunately case matters so use the current collection by referencing
                // its count instead of iterating through.
                string sName = CreateActivity(
                    dtActivities,
                    dtActivityCategories,
                    sEntity,
                    designCollection[index].Title,
                    sAppAbbr,
                    iTaskId++,
                    sParentActivityCategoryId,
                    ref iRunningLeftNumber);
                if (!string.IsNullOrEmpty(sName))
                    scCreatedActivities.Add(sName);

                // Add any reports or inquiries over which have a sub-menu name
                // that matches the one for this design.
                if (!string.IsNullOrEmpty(sSubMenu))
                {
                    for (int current = index + 1; current < designCollection.Count; current++)
                    {
                        string sCurrentSubMenu = designCollection[current].SubMenu;
                        if (sSubMenu.Equals(sCurrentSubMenu))
                        {
                            sName = CreateActivity(
                                dtActivities,
                                dtActivityCategories,
                                sEntity,
                                designCollection[current].Title,
                                sAppAbbr,
                                iTaskId++,
                                sParentActivityCategoryId,
                                ref iRunningLeftNumber);
                            if (!string.IsNullOrEmpty(sName))
                                scCreatedActivities.Add(sName);
                        }
                    }
                    // Add to the sub-menus
                    scSubMenus.Add(sSubMenu);
                }
            }
            return scCreatedActivities;
        }

        /// <summary>
        /// Creates the activity in the activity table.
        /// </summary>
        /// <param name="dtActivities">The table of activities.</param>
        /// <param name="dtActivityCategories">The table of activity categories.</param>
        /// <param name="sEntity">The type of entity; e.g. Reports or Inquiry.</param>
        /// <param name="sTitle">The report or inquiry title from the business design.</param>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        /// <param name="iTaskId">The Task Id of the associated entity.</param>
        /// <param name="sParentActivityCategoryId">The parent activity category id.</param>
        /// <param name="iRunningLeftNumber">The running left number indicator.</param>
        /// <returns>
        /// 	The name of the new activity, or an empty string if it already existed.
        /// </returns>
        internal static string CreateActivity(
            DataTable dtActivities,
            DataTable dtActivityCategories,
            string sEntity,
            string sTitle,
            string sAppAbbr,
            short iTaskId,
            string sParentActivityCategoryId,
            ref int iRunningLeftNumber)
        {
            // Some EI Names have non ascii characters.  Let's strip them out.
            string sTitleCorrected = Regex.Replace(sTitle, @"[^\u0000-\u007F]", "");

            // Determine if the inquiry/report is already there or if we need to update its status
            if (!FindAndUpdateExistingActivity(dtActivities, dtActivityCategories, sEntity, sTitleCorrected, sAppAbbr, iTaskId))
            {
                // Create a new row at the end of the table
                string sName = ActivityName(sAppAbbr, sEntity, sTitleCorrected);
                DataRow row = dtActivities.NewRow();
                ActivityClass activity = new ActivityClass();
                activity.ActivityName = sName;
                activity.AlternateActivityId = sAppAbbr + iTaskId.ToString();
                activity.DisplayName = sTitleCorrected;
                activity.Description = sName;
                activity.SaveValues(row);
                dtActivities.Rows.Add(row);

                // Create the associated category (even though it doesn't contain
                // any children activities, it must have a parent).
                DataRow rowCategory = dtActivityCategories.NewRow();
                ActivityCategoryClass ac = new ActivityCategoryClass();
                ac.ActivityCategoryName = sName;
                ac.DisplayName = sTitleCorrected;
                ac.Description = sName;
                ac.Displayed = true;
                ac.Tracked = true;
                ac.RelativeOrdering = iTaskId;
                ac.ParentActivityCategoryId = sParentActivityCategoryId;
                ac.LeftNumber = iRunningLeftNumber++;
                ac.RightNumber = iRunningLeftNumber++;
                ac.SaveValues(rowCategory);
                dtActivityCategories.Rows.Add(rowCategory);
                return sName;
            }
            return "";
        }

        /// <summary>
        /// Finds the and update existing activity.
        /// </summary>
        /// <param name="dtActivities">The table of prepopulated activities.</param>
        /// <param name="dtCategories">The table of prepopulated categories.</param>
        /// <param name="sEntity">The type of entity; e.g. Reports or Inquiry.</param>
        /// <param name="sTitle">The report or inquiry title from the business design.</param>
        /// <param name="sAppAbbr">The application abbreviation.</param>
        /// <param name="iTaskId">The Task Id of the associated entity.</param>
        /// <returns>
        /// 	<c>true</c> if activity is existing; otherwise, <c>false</c>.
        /// </returns>
        internal static bool FindAndUpdateExistingActivity(
            DataTable dtActivities,
            DataTable dtCategories,
            string sEntity,
            string sTitle,
            string sAppAbbr,
            short iTaskId)
        {
            bool bFound = false;
            string sName = ActivityName(sAppAbbr, sEntity, sTitle);
            string sAlternateActivityId = sAppAbbr + iTaskId.ToString();

            // First see if the activity is already created, even if its orphaned.
            DataRow[] foundRows =
                dtActivities.Select(ActivityClass.ActivityColumnName +
                "='" + sName.Replace("'", "''") + "'");
            foreach (DataRow foundRow in foundRows)
            {
                ActivityClass eachActivity = new ActivityClass();
                eachActivity.LoadValues(foundRow);

                // If the current activity name is different than the one we are creating or
                // updating, that means that there is another business design with the same
                // title in the same application.  We need to log this and skip creating it
                // because titles must be unique within the report and inquiry categories for
                // each application.
                if (eachActivity.ActivityName != sName)
                {
                    bFound = true;
                    if (sName.EndsWith(".Report"))
                    {
                        Log.CreateEntry(string.Format(Strings.DuplicateReportActivityError, sTitle),
                            LogType.Error, LogSeverity.Severe);
                    }
                    else if (sName.EndsWith(".Inq"))
                    {
                        Log.CreateEntry(string.Format(Strings.DuplicateInquiryActivityError, sTitle),
                            LogType.Error, LogSeverity.Severe);
                    }
                    else
                    {
                        Log.CreateEntry(string.Format(Strings.DuplicateActivityError, sTitle),
                            LogType.Error, LogSeverity.Severe);
                    }
                }
                else
                {
                    // If the same name, update with the new alternate activity Id
                    if (eachActivity.AlternateActivityId != sAlternateActivityId)
                    {
                        eachActivity.AlternateActivityId = sAlternateActivityId;
                        eachActivity.SaveValues(foundRow);
                    }
                    // Show this activity and its category because it is an update with
                    // the same name.
                    HideShowActivityCategory(sName, dtCategories, iTaskId, true);
                    bFound = true;
                }
            }

            // The activity may have been updated so the alternate activity Id
            // is different even though the title is the same
            foundRows =
                dtActivities.Select(ActivityClass.AlternateActivityIdentifier +
                "='" + sAlternateActivityId.Replace("'", "''") + "'");
            foreach (DataRow foundRow in foundRows)
            {
                ActivityClass eachActivity = new ActivityClass();
                eachActivity.LoadValues(foundRow);

                // If the current activity name is different than the one we are creating or
                // updating, skip it because we are just keep it as not the current version
                // of the business design.
                if (eachActivity.ActivityName != sName)
                {
                    // If already different (not blank) then clear it out so
                    // next time we come through we'll deal with it properly
                    // when we search based on the title.
                    if (!string.IsNullOrEmpty(eachActivity.AlternateActivityId))
                    {
                        eachActivity.AlternateActivityId = "";
                        eachActivity.SaveValues(foundRow);
                    }
                    // Hide this activity and its category because it is not current.
                    HideShowActivityCategory(eachActivity.ActivityName, dtCategories, 0, false);
                }
            }
            return bFound;
        }

        /// <summary>
        /// Hides the existing categories under the top-level category.
        /// </summary>
        internal static void HideExistingCategories(string sParentCategoryId, DataTable dtCategories)
        {
            if (string.IsNullOrEmpty(sParentCategoryId))
                return;

            DataRow[] drChildren =
                dtCategories.Select(ActivityCategoryClass.ParentActivityCategoryIdentifier +
                "='" + sParentCategoryId + "'");
            foreach (DataRow eachRow in drChildren)
            {
                ActivityCategoryClass ac = new ActivityCategoryClass();
                ac.LoadValues(eachRow);
                if (ac.Displayed)
                {
                    ac.Displayed = false;
                    ac.SaveValues(eachRow);
                }
            }
        }

        /// <summary>
        /// Hides or shows the activity category.
        /// </summary>
        /// <param name="sName">The category Name.</param>
        /// <param name="dtCategories">The table of prepopulated categories.</param>
        /// <param name="sTaskId">The Task Id of the associated entity.</param>
        /// <param name="bShow">if set to <c>true</c> then show this category.</param>
        internal static void HideShowActivityCategory(
            string sName,
            DataTable dtCategories,
            short sTaskId,
            bool bShow)
        {
            DataRow[] foundRows =
                dtCategories.Select(ActivityCategoryClass.ActivityCategoryNameColumn +
                "='" + sName.Replace("'", "''") + "'");
            foreach (DataRow foundRow in foundRows)
            {
                // Update the categories so that it will be re-displayed
                ActivityCategoryClass eachCategory = new ActivityCategoryClass();
                eachCategory.LoadValues(foundRow);
                eachCategory.Displayed = bShow;
                eachCategory.RelativeOrdering = sTaskId;
                eachCategory.SaveValues(foundRow);
            }
        }

        /// <summary>
        /// Deletes the old hidden activity category which was not updated. Remove it and all
        /// categories and activities under it if this is the case. This is to prevent
        /// business designs which are no longer valid from reappearing. 
        /// </summary>
        /// <param name="sParentCategoryId">The parent category Id.</param>
        internal static void DeleteHiddenActivityCategory(string sParentCategoryId)
        {
            // Get the entity service and activity tables
            IEntityService ies = GetEntityService();
            DataTable dtAllCategories = ActivityCategoryClass.GetAllSubCategories(ies, sParentCategoryId);

            // The ActivityCategoryClass will help us read the columns names.
            ActivityCategoryClass acClass = new ActivityCategoryClass();

            // We still need ActivityServices to delete a Category/Associations if not there
            CategoryActivityRelationClass caClass = new CategoryActivityRelationClass();
            string sColumnName = caClass.ChildColumnName();
            ActivityCategoryServices acServices = new ActivityCategoryServices();
            acServices.EntityService = ies;
            ActivityServices activityServices = new ActivityServices();
            activityServices.EntityService = ies;

            // We've got all the categories under the parent category now.
            foreach (DataRow drParent in dtAllCategories.Rows)
            {
                acClass.LoadValues(drParent);
                // If the category is not being shown, the category did not have its Displayed
                // property set to 'True' so we should delete it and its associations if this
                // is the case.
                if (!acClass.Displayed)
                {
                    acServices.GetActivityCategory(acClass.ActivityCategoryId);
                    // First delete the activities within this category
                    DataTable dtActivities = acServices.CachedCategoryActivities;
                    foreach (DataRow drChild in dtActivities.Rows)
                    {
                        activityServices.GetActivityById(drChild[sColumnName].ToString());
                        activityServices.DeleteActivity();
                    }
                    // Then delete all associated roles/activities and the category
                    acServices.DeleteActivityCategory();
                }
            }
        }

        /// <summary>
        /// Gets the 'Activity Id' (i.e. Guid) of the given activity name.
        /// </summary>
        /// <param name="sName">Name of the activity.</param>
        /// <param name="dtActivities">The table of activities.</param>
        /// <returns>The Id of the activity in a string.</returns>
        internal static string GetActivityId(string sName, DataTable dtActivities)
        {
            DataRow[] foundRows =
                dtActivities.Select(ActivityClass.ActivityColumnName +
                "='" + sName.Replace("'", "''") + "'");
            if (foundRows != null && 1 == foundRows.Length)
            {
                ActivityClass activity = new ActivityClass();
                activity.LoadValues(foundRows[0]);
                return activity.ActivityId;
            }
            return "";
        }

        /// <summary>
        /// Gets the 'Activity Category Id' (i.e. Guid) of the given category name.
        /// </summary>
        /// <param name="sName">Name of the category.</param>
        /// <param name="dtCategories">The table activity categories.</param>
        /// <returns>The Id of the category in a string.</returns>
        internal static string GetCategoryId(string sName, DataTable dtCategories)
        {
            DataRow[] foundRows =
                dtCategories.Select(ActivityCategoryClass.ActivityCategoryNameColumn +
                "='" + sName.Replace("'", "''") + "'");
            if (foundRows != null && 1 == foundRows.Length)
            {
                ActivityCategoryClass activity = new ActivityCategoryClass();
                activity.LoadValues(foundRows[0]);
                return activity.ActivityCategoryId;
            }
            return "";
        }

        /// <summary>
        /// Adds the given activity to the specified associations.
        /// </summary>
        /// <param name="sActivityName">Name of the activity.</param>
        /// <param name="dtActivities">Table of activities.</param>
        /// <param name="dtCategories">Table of activity categories.</param>
        /// <param name="dtAssociations">Table of category and activity associations.</param>
        internal static void AddActivityAssociation(
            string sActivityName,
            DataTable dtActivities,
            DataTable dtCategories,
            DataTable dtAssociations)
        {
            string sActivityId = GetActivityId(sActivityName, dtActivities);
            string sCategoryId = GetCategoryId(sActivityName, dtCategories);
            CategoryActivityRelationClass caClass =
                new CategoryActivityRelationClass();
            if (!string.IsNullOrEmpty(sActivityId) &&
                !string.IsNullOrEmpty(sCategoryId) &&
                !caClass.AssociationExists(sCategoryId, sActivityId, dtAssociations))
            {
                // Add the new association
                caClass.AddAssociation(sCategoryId, sActivityId, dtAssociations);
            }
        }

        /// <summary>
        /// Associates the activities with their corresponding categories.
        /// </summary>
        /// <param name="dtActivities">Table of activities.</param>
        /// <param name="dtCategories">Table of activity categories.</param>
        /// <param name="dtAssociations">Table of category and activity associations.</param>
        /// <param name="sActivityNames">Collection of activity names.</param>
        internal static void AssociateActivities(
            DataTable dtActivities,
            DataTable dtCategories,
            DataTable dtAssociations,
            StringCollection sActivityNames)
        {
            foreach (string sName in sActivityNames)
            {
                AddActivityAssociation(sName, dtActivities, dtCategories, dtAssociations);
            }
        }

        /// <summary>
        /// Recomputes the activity categories so that the left and right set numbers
        /// of each are correctly synchronized.
        /// </summary>
        internal static void RecomputeActivityCategories()
        {
            IEntityService ies = GetEntityService();
            int iNextTaskId = 0;
            ActivityCategoryClass.RecomputeLeftRightSetNumbers(
                ies,
                ReportsAndInquiriesCategoryId(),
                ref iNextTaskId);
        }

        /// <summary>
        /// Associates the administrator to the specified activity category.
        /// </summary>
        internal static void AssociateAdministrator(
            string sAdminId,
            DataTable dtActivities,
            DataTable dtRoleActivities,
            DataTable dtCategories,
            DataTable dtRoleCategories,
            StringCollection scCreatedActivities)
        {
            // Now associate all the created activities to the administrator role
            RoleActivityRelationClass raClass = new RoleActivityRelationClass();
            RoleCategoryRelationClass wcClass = new RoleCategoryRelationClass();
            foreach (string sName in scCreatedActivities)
            {
                string sActivityId = GetActivityId(sName, dtActivities);
                if (!string.IsNullOrEmpty(sActivityId) &&
                    !raClass.AssociationExists(sAdminId, sActivityId, dtRoleActivities))
                {
                    // Add the new association, but first get the ParentId (RoleId) and the
                    // ChildId (ActivityId) from the newly created association.
                    DataRow eachRow = dtRoleActivities.NewRow();
                    eachRow[raClass.ParentColumnName()] = sAdminId;
                    eachRow[raClass.ChildColumnName()] = sActivityId;
                    dtRoleActivities.Rows.Add(eachRow);
                }
                string sCategoryId = GetCategoryId(sName, dtCategories);
                if (!string.IsNullOrEmpty(sCategoryId) &&
                    !wcClass.AssociationExists(sAdminId, sCategoryId, dtRoleCategories))
                {
                    // Add the new association, but first get the ParentId (RoleId) and the
                    // ChildId (CategoryId) from the newly created association.
                    DataRow eachRow = dtRoleCategories.NewRow();
                    eachRow[wcClass.ParentColumnName()] = sAdminId;
                    eachRow[wcClass.ChildColumnName()] = sCategoryId;
                    dtRoleCategories.Rows.Add(eachRow);
                }
            }
        }
    }
}
