/*
 * Flat holder of contact fields that the calling code fills from data rows, then converts into one
 * of four contract types: PersonContact, CompanyContact, Job or Vendor. Each GetAs method records
 * the chosen ContactType on the instance and then calls the matching private builder. Each builder
 * passes a different subset of the fields by position.
 */
using System;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class InternalContact
    {

        public string UniqueIdentifier { get; set; }
        public string ParentCompany { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Set only by the GetAs methods; none of the builders pass it to the contract
        /// constructors.
        /// </summary>
        public ContactType Type { get; set; }
        public string BusinessType { get; set; }
        public string[] BusinessEnterpriseType { get; set; }
        public string[] Trades { get; set; }
        public string Region { get; set; }
        public string Location { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        public string Mobile { get; set; }
        public string Pager { get; set; }
        public string Email { get; set; }
        public string WebAddress { get; set; }

        #region Helpers to build different contacts

        private PersonContact GetPersonContact()
        {
            // The arguments are positional strings, so their order must match the PersonContact
            // constructor; swapping two of them would compile and silently exchange the values.
            return new PersonContact(UniqueIdentifier, ParentCompany, Name, Description, Phone, Extension,
                                     Fax, Mobile, Pager, Email, WebAddress, Status);
        }

        private CompanyContact GetCompanyContact()
        {
            // Only this builder passes all four address lines. Country comes before PostalCode
            // here, so keep that order when editing.
            return new CompanyContact(UniqueIdentifier, Name, Trades, BusinessEnterpriseType, Region, Location,
                                      Address1, Address2, Address3, Address4, City, State, Country, PostalCode,
                                      Phone, Fax, Email, WebAddress, Status);
        }

        private Job GetJobContact()
        {
            // Job receives Address1 and Address2 only; Address3 and Address4 are dropped.
            return new Job(UniqueIdentifier, Name, Description, Address1, Address2, City, State, Country,
                           PostalCode, Phone, Fax, Mobile, Status);
        }

        private Vendor GetVendorContact()
        {
            return new Vendor(UniqueIdentifier, ParentCompany, Name, Description, BusinessType, Address1, Address2,
                              City, State, Country, PostalCode, Phone, Fax, Mobile, Status);
        }

        #endregion

        #region Helpers to get contact as

        /// <summary>
        /// Overwrites Type on each call, so the last GetAs call decides the value Type keeps.
        /// </summary>
        public Job GetAsJob()
        {
            this.Type = ContactType.Job;
            return GetJobContact();
        }

        public Vendor GetAsVendor()
        {
            this.Type = ContactType.Vendor;
            return GetVendorContact();
        }

        public CompanyContact GetAsCompany()
        {
            this.Type = ContactType.Company;
            return GetCompanyContact();
        }

        public PersonContact GetAsPerson()
        {
            this.Type = ContactType.Person;
            return GetPersonContact();
        }

        #endregion

    }
}
