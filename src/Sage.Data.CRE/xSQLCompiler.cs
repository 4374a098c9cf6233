/*
 * Compiles a CodeDom namespace into an assembly with the C# compiler. The namespace is rendered to
 * source text, helper source read from an embedded resource is appended, and the result is
 * compiled. An empty target file selects development mode, which compiles in memory through a
 * temporary output file. Any other target builds a key-signed x86 DLL at the resolved path, with
 * assembly metadata attributes added in front of the source. Compiler messages are gathered into
 * an xSQLCompilerException.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Globalization;
using Microsoft.CSharp;
using Sage.Configuration;

namespace Sage.Data.CRE
{
	// These next few properties are used to embed the fileversion into the metadata
	// of the assembly when it is generated.
	internal sealed class xSQLCompiler
	{
		private string _fileVersion = "8.0.0.0";
		private string _assemblyVersion = "8.0.0.0";
		/// <summary>
		/// Built from the SAGE_SANDBOX environment variable when the object is created.
		/// KeyFileLocation replaces it, and it is used only for release builds.
		/// </summary>
		private string _keyfileLocation = string.Format( CultureInfo.InvariantCulture, @"{0}\Build Files\PlatformKeyfile.snk", System.Environment.GetEnvironmentVariable("SAGE_SANDBOX"));

		public string FileVersion
		{
			get { return _fileVersion; }
			set { _fileVersion = value;}
		}

		public string AssemblyVersion
		{
			get { return _assemblyVersion; }
			set { _assemblyVersion = value;}
		}

		public string KeyFileLocation
		{
			set { _keyfileLocation = value; }
		}

		public Assembly Compile( CodeNamespace nameSpace, string targetFile )
		{
			// An empty string selects development mode; a null targetFile throws here.
			bool devmode = (targetFile.Length == 0);

			CSharpCodeProvider provider = new CSharpCodeProvider();
			ICodeGenerator gen = provider.CreateGenerator();
			ICodeCompiler icc = provider.CreateCompiler();
			StringWriter sw = new StringWriter();
			CodeGeneratorOptions options = new CodeGeneratorOptions();
			options.BlankLinesBetweenMembers = false;
			options.BracingStyle = "C";
			gen.GenerateCodeFromNamespace(nameSpace, sw, options);

			String source = sw.ToString();

			// Now add the helper function code to the class
			source+=GetHelperCode();
			
			// Now add the assembly metadata
			if( !devmode ) 
			{
				// Each line puts its text in front, so the last one written ends up first. This
				// places the using directives ahead of every assembly attribute, as C# requires.
				source = "[assembly: AssemblyDelaySign(false)]" + source;
				source = string.Format( "[assembly: AssemblyFileVersionAttribute(\"{0}\")]", _fileVersion ) + source;
				source = String.Format("[assembly: AssemblyInformationalVersionAttribute(\"{0}\")]", _fileVersion) + source;
				source = string.Format( "[assembly: AssemblyVersion(\"{0}\")]", _assemblyVersion ) + source;
				source = "[assembly: AssemblyCompany(\"Sage Software, Inc.\")]\r\n" + source;
				source = "[assembly: AssemblyCopyright(\"© 2005 Sage Software, Inc. All rights reserved.\")]" + source;
				source = "[assembly: AssemblyTrademark(\"® 2005 Sage Software, Inc. All rights reserved.\")]" + source;
				source = "using System.Reflection;\r\nusing System.Runtime.CompilerServices;\r\n\r\n" + source;
			}
			
			// Now compile the above source to an assembly
			CompilerParameters compilerParams = new CompilerParameters();
			
			if( devmode )					// Development, run from memory
			{
				// A real temporary path is still supplied, and the finally block below deletes
				// that file.
				compilerParams.OutputAssembly = GetTempFilePath();
				compilerParams.GenerateInMemory = true;
			}
			else							// Release, build a DLL
			{								// Release build specify 32-bit x86 platform
				// Signs the assembly with the key file and targets 32-bit x86. The key file path
				// is quoted so it can contain spaces.
				compilerParams.CompilerOptions = String.Format(CultureInfo.CurrentCulture, @"/keyfile:""{0}""", _keyfileLocation) + 
                    String.Format(CultureInfo.CurrentCulture, @" /platform:x86");
				compilerParams.OutputAssembly = PathRegistrar.ResolveUrl(targetFile);
				compilerParams.GenerateInMemory = false;
			}

			compilerParams.GenerateExecutable = false;
			// The generated code can use the types in the assembly that defines IDataBridge, plus
			// the three framework libraries.
			compilerParams.ReferencedAssemblies.Add( typeof(IDataBridge).Assembly.Location );
			compilerParams.ReferencedAssemblies.Add("System.dll");
			compilerParams.ReferencedAssemblies.Add("System.Xml.dll");
			compilerParams.ReferencedAssemblies.Add("System.Data.dll");
			CompilerResults results = icc.CompileAssemblyFromSource(compilerParams, source);
			
			try
			{
				// The Errors collection also holds warnings, so a warning from the compiler throws
				// here as well.
				if (results.Errors.Count > 0) 
				{
					string errorMsgs = "";
					foreach (CompilerError err in results.Errors) 
					{
						// Each message gives the number, the text and a line,column position in
						// the combined source, so positions include the prepended attributes and
						// the appended helper code.
						errorMsgs = errorMsgs + String.Format("{0}: {1} ({2},{3})\n", err.ErrorNumber, err.ErrorText,
							err.Line, err.Column)   ;
					}
					throw new xSQLCompilerException("Compiler errors\n" + errorMsgs);
				}
			}
			finally
			{
				// Runs whether or not compilation failed, and removes the development-mode
				// temporary output; release output is kept.
				if (devmode && File.Exists(compilerParams.OutputAssembly))
				{
					File.Delete(compilerParams.OutputAssembly);
				}
			}

			return results.CompiledAssembly;
		}

		#region Helper Functions

		private string GetTempFilePath()
		{
			string filepath = null;
			try
			{
				string tempFolder = Environment.GetEnvironmentVariable("SAGE_TEMP", EnvironmentVariableTarget.Process);
				if (tempFolder != null)
				{
                    // Any failure reading or resolving SAGE_TEMP is ignored and leads to the
                    // fallback below.
                    filepath = Path.Combine(PathRegistrar.ResolveUrl(tempFolder), Path.GetRandomFileName());
                }
			}
			catch(Exception)
			{
				// io errors, securitys, not found
			}
			if (string.IsNullOrEmpty(filepath))
			{
			    // Path.GetTempFileName also creates an empty file at the path it returns.
			    filepath = Path.GetTempFileName();
			}

			return filepath;
		}

		private string GetHelperCode()
		{
			// If the resource is absent, the stream is null and the StreamReader constructor
			// throws ArgumentNullException.
			using (Stream stream = GetType().Assembly.GetManifestResourceStream( "Sage.Data.CRE.Relational.HelperFunctions.cs" ))
			using (TextReader reader = new StreamReader( stream ))
			{
				string retval = reader.ReadToEnd();
				return retval;
			}
		}
		#endregion
	}

}
