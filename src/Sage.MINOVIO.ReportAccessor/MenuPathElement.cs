/*
 * Holds a report's menu item name, category name and owning application, and serialises them as a
 * MenuPath element with two attributes and a nested application element.
 */
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public class MenuPathElement
    {
        string _reportMenuItemName = string.Empty;
        string _reportCategoryName = string.Empty;
        ApplicationElement _appElement = new ApplicationElement();
       
        #region Propeties

        public string ReportMenuItemName
        {
            get { return _reportMenuItemName; }
            set { _reportMenuItemName = value; }
        }

        public string ReportCategoryName
        {
            get { return _reportCategoryName; }
            set { _reportCategoryName = value; }
        }

        public ApplicationElement ApplicationElement
        {
            get { return _appElement; }
            // Stores a new ApplicationElement built from the value's name and abbreviation, so
            // later changes to the passed object do not show up here.
            set { _appElement = new ApplicationElement(value.ApplicationName, value.ApplicationAbbreviation); }
        }

        #endregion


        public MenuPathElement(string menuItem, string menuCategory, ApplicationElement appElement)
        {
            this.ReportMenuItemName = menuItem;
            this.ReportCategoryName = menuCategory;
            this.ApplicationElement = appElement;
        }

        public MenuPathElement(string menuItem, string menuCategory, string appName, string appAbbr)
            : this(menuItem, menuCategory, new ApplicationElement(appName, appAbbr))
        {
        }

        /// <summary>
        /// The copied application passes through the same property setter and so is rebuilt rather
        /// than shared.
        /// </summary>
        public MenuPathElement(MenuPathElement menuPathElement)
            : this(menuPathElement.ReportMenuItemName, menuPathElement.ReportCategoryName, menuPathElement.ApplicationElement)
        {
        }

        public MenuPathElement()
        {
        }

        public XElement ToXML()
        {
            XElement element = new XElement("MenuPath",
                new XAttribute("ReportMenuItemName", this.ReportMenuItemName),
                new XAttribute("ReportCategoryName", this.ReportCategoryName),
                new XElement(this.ApplicationElement.ToXML()));
            
            return element;
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }
}
