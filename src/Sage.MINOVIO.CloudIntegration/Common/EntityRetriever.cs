#region Using Statements
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
#endregion

namespace Sage.MINOVIO.CloudIntegration.Common {
    /// <summary>
    /// The class that implements the required interfaces
    /// </summary>
    public class EntityRetriever : IEntityRetrieval, IEntityRetrieval2 {

        #region Construct

        /// <summary>
        /// An exception for EntryRetrieverExceptions
        /// </summary>
        [Serializable]
        public class EntryRetrieverException : Exception {

            /// <summary>
            /// Initializes a new instance of the <see cref="EntryRetrieverException"/> class
            /// </summary>
            /// <param name="message">The message.</param>
            public EntryRetrieverException(string message)
                : base(message) {

            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EntryRetrieverException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <param name="innerException">The inner exception.</param>
            public EntryRetrieverException(string message, Exception innerException)
                : base(message, innerException) {

            }

            /// <summary>
            /// Initializes a new instance of the 
            /// <see cref="EntryRetrieverException"/> class.
            /// </summary>
            /// <param name="info">
            /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/>
            /// that holds the serialized object data about the exception being thrown.
            /// </param>
            /// <param name="context">
            /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> 
            /// that contains contextual information about the source or destination.
            /// </param>
            protected EntryRetrieverException(SerializationInfo info, StreamingContext context)
                : base(info, context) {

            }
        }

        #endregion

        #region Public Methods

        #region Data retrival from MINOVIO

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all Job information
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// <returns>the response object required by the interface</returns>
        public GetJobsResponse GetJobs(string username, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Job[] jobs = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(username, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    jobs = ListProvider.GetJobs();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(jobs).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    jobs = new List<Job>().ToArray();
                }
                return new GetJobsResponse(messages, hash, !hasChanges, jobs);
            } else
                return new GetJobsResponse(errors, new TimeSpan(0, 5, 0), messages);
        }

        private static void CheckDataFolder(string dataFolderPath, List<ErrorInformation> errors, ref bool success) {
            if (string.IsNullOrEmpty(dataFolderPath) || !Directory.Exists(dataFolderPath)) {
                string text = string.Format(StringResource.PathForCompanyError, dataFolderPath ?? "");
                errors.Add(new ErrorInformation(text, text));
                success = false;
            }
        }

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all SubJob information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// <returns>the response object required by the interface</returns>
        public EntityContainer<SubJob> GetSubJobs(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            SubJob[] subJobs = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {

                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    subJobs = ListProvider.GetSubJobs();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }


            if (success) {
                string hash = HashCode.GenerateHashCode(subJobs).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<SubJob>(new string[0], hash, !hasChanges, new SubJob[0]);
                }
                return new EntityContainer<SubJob>(messages, hash, !hasChanges, subJobs);
            } else
                return new EntityContainer<SubJob>(errors, new TimeSpan(0, 5, 0), messages);
        }


        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all CostCode information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// the response object required by the interface
        public EntityContainer<CostCode> GetCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            CostCode[] costCodes = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest costCodes
                    costCodes = ListProvider.GetCostCodes();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }


            if (success) {
                string hash = HashCode.GenerateHashCode(costCodes).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<CostCode>(new string[0], hash, !hasChanges, new CostCode[0]);
                }
                return new EntityContainer<CostCode>(messages, hash, !hasChanges, costCodes);
            } else
                return new EntityContainer<CostCode>(errors, new TimeSpan(0, 5, 0), messages);
        }


        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve information about Commitment Phase WBS Categories
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// the response object required by the interface
        public EntityContainer<Category> GetCategories(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Category[] categories = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest categories
                    categories = ListProvider.GetCategories();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(categories).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<Category>(new string[0], hash, !hasChanges, new Category[0]);
                }
                return new EntityContainer<Category>(messages, hash, !hasChanges, categories);
            } else
                return new EntityContainer<Category>(errors, new TimeSpan(0, 5, 0), messages);
        }

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all Employee information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// the response object required by the interface
        public EntityContainer<Employee> GetEmployees(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Employee[] employees = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest employees
                    employees = ListProvider.GetEmployees();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }


            if (success) {
                string hash = HashCode.GenerateHashCode(employees).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<Employee>(new string[0], hash, !hasChanges, new Employee[0]);
                }
                return new EntityContainer<Employee>(messages, hash, !hasChanges, employees);
            } else
                return new EntityContainer<Employee>(errors, new TimeSpan(0, 5, 0), messages);
        }

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all PayType information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// the response object required by the interface
        public EntityContainer<PayType> GetPayTypes(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            PayType[] payTypes = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest pay types
                    payTypes = ListProvider.GetPayTypes();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(payTypes).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<PayType>(new string[0], hash, !hasChanges, new PayType[0]);
                }
                return new EntityContainer<PayType>(messages, hash, !hasChanges, payTypes);
            } else
                return new EntityContainer<PayType>(errors, new TimeSpan(0, 5, 0), messages);
        }

        /// <summary>
        /// Gets all the Certifications in the system
        /// </summary>
        /// <param name="userName">the username to access the system</param>
        /// <param name="password">the password to access the system</param>
        /// <param name="dataFolderPath">the company path to access the system</param>
        /// <param name="hashValue">Indicates the identifier for the previous
        /// response that was received.</param>
        /// <returns>
        /// A summary of the transaction and a set of certifications
        /// </returns>
        public EntityContainer<Certification> GetCertifications(
            string userName,
            SecureString password,
            string dataFolderPath,
            string hashValue) {

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Certification[] certifications = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);
                bool establishedConnection = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedConnection = true;

                    // Retrieve the certifcations
                    certifications = ListProvider.GetCertifications();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedConnection) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(certifications).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<Certification>(
                        new string[0],
                        hash,
                        !hasChanges,
                        new Certification[0]);
                }

                return new EntityContainer<Certification>(
                    messages,
                    hash,
                    !hasChanges,
                    certifications);
            }

            else
                return new EntityContainer<Certification>(
                    errors,
                    new TimeSpan(0, 5, 0),
                    messages);
        }

        /// <summary>
        /// Gets all the Equipment in the system
        /// </summary>
        /// <param name="userName">the username to access the system</param>
        /// <param name="password">the password to access the system</param>
        /// <param name="dataFolderPath">the company path to access the system</param>
        /// <param name="hashValue">Indicates the identifier for the previous
        /// response that was received.</param>
        /// <returns>
        /// A summary of the transaction and a set of Equipment
        /// </returns>
        public EntityContainer<Equipment> GetEquipments(
            string userName,
            SecureString password,
            string dataFolderPath,
            string hashValue) {

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Equipment[] equipments = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);
                bool establishedConnection = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedConnection = true;

                    equipments = ListProvider.GetEquipments();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e,
                        "",
                        ref errors,
                        ref messages);
                    success = false;

                } finally {
                    if (establishedConnection) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(equipments).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<Equipment>(
                        new string[0],
                        hash,
                        !hasChanges,
                        new Equipment[0]);
                }

                return new EntityContainer<Equipment>(
                    messages,
                    hash,
                    !hasChanges,
                    equipments);
            }

            else
                return new EntityContainer<Equipment>(
                    errors,
                    new TimeSpan(0, 5, 0),
                    messages);
        }


        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all EquipmentCostCode information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// <returns>the response object required by the interface</returns>
        public EntityContainer<EquipmentCostCode> GetEquipmentCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            EquipmentCostCode[] equipmentCostCodes = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);
                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest equipment costCodes
                    equipmentCostCodes = ListProvider.GetEquipmentCostCodes();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(equipmentCostCodes).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<EquipmentCostCode>(new string[0], hash, !hasChanges, new EquipmentCostCode[0]);
                }
                return new EntityContainer<EquipmentCostCode>(messages, hash, !hasChanges, equipmentCostCodes);
            } else
                return new EntityContainer<EquipmentCostCode>(errors, new TimeSpan(0, 5, 0), messages);
        }

        #endregion

        #region Methods for provisional implementation

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve activated Vendors for AP
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// <returns>the response object required by the interface</returns>
        public GetVendorsResponse GetVendors(string username, SecureString password, string dataFolderPath, string hashValue) {

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);


            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            Vendor[] vendors = null;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {

                DataConnectionProvider con = new DataConnectionProvider(username, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    establishedCon = true;

                    vendors = APVendorListProvider.GetVendors();
                
                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(vendors).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    vendors = new List<Vendor>().ToArray();
                }
                return new GetVendorsResponse(messages, hash, !hasChanges, vendors);
            } else
                return new GetVendorsResponse(errors, new TimeSpan(0, 5, 0), messages);

        }



        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve Contacts
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// <returns>the response object required by the interface</returns>
        public GetContactsResponse GetContacts(string username, SecureString password, string dataFolderPath, string hashValue) {

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);


            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            PersonContact[] personContacts = null;
            CompanyContact[] companyContacts = null;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {

                DataConnectionProvider con = new DataConnectionProvider(username, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    establishedCon = true;
                                        
                    ABContactListProvider.GetContacts(out personContacts, out companyContacts); 
                    
                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = (HashCode.GenerateHashCode(personContacts) + HashCode.GenerateHashCode(companyContacts)).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    companyContacts = new List<CompanyContact>().ToArray();
                    personContacts = new List<PersonContact>().ToArray();
                }
                return new GetContactsResponse(messages.ToArray(), hash, !hasChanges, companyContacts, personContacts);
            } else
                return new GetContactsResponse(errors, new TimeSpan(0, 5, 0), messages);

        }


        #endregion
        #endregion

        #region CostCode Production Unit

        /// <summary>
        /// Implements the IEntityRetrieval interface to retrieve all CostCode Production Unit information
        /// </summary>
        /// <param name="userName">the username</param>
        /// <param name="password">the secure password</param>
        /// <param name="dataFolderPath">the path to the company</param>
        /// <param name="hashValue">the has code from the target system of the data</param>
        /// the response object required by the interface
        public EntityContainer<CostCodeProductionUnit> GetCostCodeProductionUnits(string userName, SecureString password, string dataFolderPath, string hashValue) {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            CostCodeProductionUnit[] costCodeProductionUnits = null;

            // contains error and information messages
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> messages = new List<string>();

            bool success = true;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success) {
                DataConnectionProvider con = new DataConnectionProvider(userName, password, dataFolderPath);

                bool establishedCon = false;
                try {
                    con.EstablishConnection();
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    establishedCon = true;

                    //Get the latest costCodes Production Units
                    costCodeProductionUnits = ListProvider.GetCostCodeProductionUnits();

                } catch (Exception e) {
                    CloudUtility.FormatExceptionText(e, "", ref errors, ref messages);
                    success = false;
                } finally {
                    if (establishedCon) {
                        con.Dispose();
                    }
                }
            }

            if (success) {
                string hash = HashCode.GenerateHashCode(costCodeProductionUnits).ToString();
                bool hasChanges = hash != hashValue;
                if (!hasChanges) {
                    return new EntityContainer<CostCodeProductionUnit>(new string[0], hash, !hasChanges, new CostCodeProductionUnit[0]);
                }
                return new EntityContainer<CostCodeProductionUnit>(messages, hash, !hasChanges, costCodeProductionUnits);
            } else
                return new EntityContainer<CostCodeProductionUnit>(errors, new TimeSpan(0, 5, 0), messages);
        }


        #endregion

        /// <summary>
        /// Handles the AssemblyResolve event of the currentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private static Assembly AssemblyResolveHandler(object sender, ResolveEventArgs e) {
            Assembly result = null;
            try {
                string assemblyName = e.Name;
                string[] splitAssemblyName = assemblyName.Split(',');

                // Let's attempt the load from shared folder for all related assemblies
                if (!splitAssemblyName[0].EndsWith("resources")) {
                    result = Assembly.LoadFrom(sharedPath + @"\" + splitAssemblyName[0] + ".dll");
                }
            } catch { }
            return result;
        }

        /// <summary>
        /// The shared path
        /// </summary>
        static readonly string sharedPath = Sage.Configuration.PathRegistrar.ResolveUrl("tspath://shared");
    }
}
