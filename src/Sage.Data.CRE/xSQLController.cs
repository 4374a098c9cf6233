/*
 * Runs stored procedure handling in stages: Parse turns procedure text into StoredProcedure items,
 * GenerateCode works on each item using the data bridge stored by Initialize, and Compile gathers
 * the items' code into one class, compiles it to a file and binds every procedure to the result.
 * Initialize has to come before GenerateCode, which passes the stored bridge on, while Compile
 * does not use the bridge. Compile adds each procedure's Code member to the class, so that member
 * must be set before Compile runs. GetDataBridge is a separate helper that opens a bridge a caller
 * can pass to Initialize.
 */
using System;
using System.Reflection;
using System.CodeDom;
using System.Collections;

namespace Sage.Data.CRE
{
	/// <summary>
	/// This class ties together the xSQL parser, code generators and compilers.  The xSQl controller.
	/// </summary>
	public sealed class xSQLController
	{
		#region private instance fields
		/// <summary>
		/// Instance of a CRE data bridge connection.
		/// </summary>
		private IDataBridge _dbConnection = null;
		#endregion

		#region public instance methods, properties
		/// <summary>
		/// Initializes the xSQL controller with a CRE data bridge connection instance.
		/// </summary>
		/// <param name="connection">CRE Data Bridge connection instance.</param>
		public void Initialize(IDataBridge connection)
		{
			// Store the connection instance
			_dbConnection = connection;
		}


		
		/// <summary>
		/// Parses a collection of stored procedures for meta data.
		/// </summary>
		/// <param name="storedProcedures">Collection of stored procedures with nothing more than the procedure text.</param>
		/// <returns>A collection of stored procedures with the paramater, data access, table locks filled in for each item in the collection.</returns>
		public ArrayList Parse(String storedProcedures)
		{
			// Create an instance of the parser
			xSQLParser parser = new xSQLParser();

			// Prase the stored procedures
			return parser.Parse(storedProcedures);			
		}


		/// <summary>
		/// Generates code for a collection of stored procedures.
		/// </summary>
		/// <param name="storedProcedures">A collection of stored procedures with the paramater, data, table locks, and code filled in for each item.</param>
		public void GenerateCode(ArrayList storedProcedures)
		{
			// Create an instance of the CodeGenerator
			xSQLCodeGenerator xSQLCodeGenerator = new xSQLCodeGenerator();

			// Loop through the stored procedures
			foreach (StoredProcedure sp in storedProcedures)
			{
				// Generate the procedure
				xSQLCodeGenerator.GenerateCode(_dbConnection, sp);
			}
		}


		/// <summary>
		/// Generates code for a collection of stored procedures from a namespace, class name, and tagert file.
		/// </summary>
		/// <param name="storedProcedures">A collection of sotred procedures with the paramater, data, table locks, and code filled in for each item.</param>
		/// <param name="nameSpace">Tagert namespace.</param>
		/// <param name="className">Tagert class name.</param>
		/// <param name="targetFile">Tagert code file.</param>
		public void GenerateCode(ArrayList storedProcedures, String nameSpace, String className, String targetFile)
		{
			// Create an instance of the CodeGenerator
			xSQLCodeGenerator xSQLCodeGenerator = new xSQLCodeGenerator();

			// Loop through the stored procedures
			foreach (StoredProcedure sp in storedProcedures)
			{
				// Generate the stored procedure
				xSQLCodeGenerator.GenerateCode(_dbConnection, sp, nameSpace, className, targetFile);
			}
		}


		/// <summary>
		/// Compiles a collection of stored procedures into a dll.
		/// </summary>
		/// <param name="storedProcedures">Collection of stored procedures with all the fields filled in.</param>
		/// <param name="nameSpace">Name space of the tagert class.</param>
		/// <param name="className">Tagert class name.</param>
		/// <param name="fileName">Location and name of the output file.</param>
		/// <param name="fileVersion">Four part, dotted number of the file version.</param>
		/// <param name="assemblyVersion">Four part, dotted number of the assembly version.</param>
		/// <returns>An assembly object of compiled/loaded assembly.</returns>
		public Assembly Compile(ArrayList storedProcedures, String nameSpace, String className, String fileName, String fileVersion, String assemblyVersion)
		{
			// forward call
			return Compile(storedProcedures, nameSpace, className, fileName, fileVersion, assemblyVersion, null);
			
		}


		/// <summary>
		/// Compiles a collection of stored procedures into a dll.
		/// </summary>
		/// <param name="storedProcedures">Collection of stored procedures with all the fields filled in.</param>
		/// <param name="nameSpace">Name space of the tagert class.</param>
		/// <param name="className">Tagert class name.</param>
		/// <param name="fileName">Location and name of the output file.</param>
		/// <param name="fileVersion">Four part, dotted number of the file version.</param>
		/// <param name="assemblyVersion">Four part, dotted number of the assembly version.</param>
		/// <param name="keyFileLocation">The location of the .snk file used to sign the assembly when compiling.</param>
		/// <returns>An assembly object of compiled/loaded assembly.</returns>
		public Assembly Compile(ArrayList storedProcedures, String nameSpace, String className, String fileName, String fileVersion, String assemblyVersion, String keyFileLocation)
		{
			// Create a new xSQL code generator
			xSQLCodeGenerator xSQLCodeGenerator = new xSQLCodeGenerator();

			// Create a new namespace
			CodeNamespace codeNamespace = xSQLCodeGenerator.GenerateNamespace(nameSpace);
			
			// Create a new class
			CodeTypeDeclaration codeClass = xSQLCodeGenerator.GenerateClass(codeNamespace, className);
	
			// Loop through all the stored procedures
			foreach (StoredProcedure sp in storedProcedures)
			{
				// Add code to class
				codeClass.Members.Add(sp.Code);
			}
			
			// Create new compiler
			xSQLCompiler xSQLCompiler = new xSQLCompiler();
			// A key file is set only for a non-empty path, so the six-argument overload, which
			// passes null, leaves KeyFileLocation untouched.
			if(!String.IsNullOrEmpty(keyFileLocation))
				xSQLCompiler.KeyFileLocation = keyFileLocation;
			xSQLCompiler.FileVersion = fileVersion;
			xSQLCompiler.AssemblyVersion = assemblyVersion;

			// Compile to dll file and load
			Assembly compilationAssembly = xSQLCompiler.Compile(codeNamespace, fileName);

			// Loop through all the stored procedures
			foreach (StoredProcedure sp in storedProcedures)
			{
				// Set the procedure assembly and class
				sp.spAssembly = compilationAssembly;
				// Every procedure gets the same assembly and its own new instance, created by the
				// full name nameSpace + "." + className; "Est.Procs" and "Runner" give
				// "Est.Procs.Runner". Assembly.CreateInstance returns null when no type of that
				// name is found.
				sp.spClass = compilationAssembly.CreateInstance(nameSpace + "." + className);
			}
			
			// Return the compilation assembly
			return compilationAssembly;
		}
		#endregion

		/// <summary>
		/// Creates a IDataBridge connection
		/// </summary>
		/// <param name="pathToDatabase">Location of the dictionaries folder</param>
		/// <param name="connectionType">Type of connection</param>
		/// <returns>An instance of IDataBridge with an open connection</returns>
		public static IDataBridge GetDataBridge(String pathToDatabase, String connectionType)
		{
			// The bridge is opened with empty user id and password strings and public open
			// options, and it is returned already open, so the caller has to close it.
			IDataBridge connection = new DataBridge();
			connection.OpenConnection(pathToDatabase, connectionType, "", "", OpenOptions.Public);
			return connection;
		}
	}
}
