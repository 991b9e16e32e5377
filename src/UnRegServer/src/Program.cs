/*
 * Finds OPC server executables in this program's own directory and runs one with "/UnregServer".
 * With no argument it collects every .exe whose product name starts with "dansrv" or "hdansrv".
 * With an argument it takes the file whose name matches args[0], ignoring case. When several
 * match, the user picks one by number. It waits up to ten seconds, then reports a nonzero exit
 * code or a process still running.
 */
#region Using Directives

using System;
using System.Security.Permissions;
using System.Diagnostics;
using System.IO;
using System.Collections;

#endregion

namespace RegServer
{
    [RegistryPermission(SecurityAction.Demand, Unrestricted = true)]
    class Program
    {
        static void Main(string[] args)
        {
			// Get current directory.
			
	        FileInfo exeFile = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
	        string dir = exeFile.DirectoryName;
			
			// Find all servers with matching product names.
			
			ArrayList servers = new ArrayList();
	        
	        foreach(string file in Directory.GetFiles(dir))
			{
				FileInfo info = new FileInfo(file);
				
				// Look for all files.
				if (args.Length == 0)
				{
					string productName = FileVersionInfo.GetVersionInfo(file).ProductName;
					// Extension and product name are compared in lower case, so "Srv.EXE" with
					// product "DanSrv" matches; a null or empty product name is skipped.
					if (info.Extension.ToLower() == ".exe" && !String.IsNullOrEmpty(productName) && (productName.ToLower().StartsWith("dansrv") || productName.ToLower().StartsWith("hdansrv")))
					{
						servers.Add(file);
					}
				}
					
				// Look for single matching file.
				else if (args[0].Equals(info.Name, StringComparison.OrdinalIgnoreCase))
				{
					servers.Add(file);
				}
			}
			
			// Check for any servers.
			if (servers.Count == 0)
			{
				Console.WriteLine("No OPC server EXE found in the directory \"" + dir + "\"");
				
				// The pause happens only without arguments, so a run given a file name exits
				// without waiting for input.
				if (args.Length == 0) 
				{
					Console.WriteLine("Click ENTER to exit");
					Console.ReadLine();
				}
				return;
			}

			// Determine server to use.
			string filename = (string)servers[0];
			
			if (servers.Count == 1)
			{
				Console.WriteLine("Server \"" + filename + "\"");
			}

			// Select from list of multiple matching servers.
			else if (servers.Count > 1)
			{
				Console.WriteLine("Servers in " + dir + ":");

				for (int ii = 0; ii < servers.Count; ii++)
				{
					FileInfo info = new FileInfo((String)servers[ii]);
					Console.WriteLine((ii+1) + "  " + info.Name);
				}
				
				int serverIndex = 0;
				
				// Select the server.
				while(serverIndex < 1 || serverIndex > servers.Count)
				{
					Console.WriteLine("Enter the number of the server to unregister.");

					string input = Console.ReadLine();

					try
					{
						serverIndex = Int32.Parse(input);
					}
					catch
					{}
				}

				// Get the filename.
				filename = (String)servers[serverIndex-1];
				Console.WriteLine("");
			}
						
			// Unregister the server.
			ProcessStartInfo si = new ProcessStartInfo(filename, "/UnregServer");
			si.WorkingDirectory = dir;
			Console.WriteLine("Unregister the Server.");

			Process p = Process.Start(si);

			// Continue after timeout or when the unregistration process exits.
			p.WaitForExit(10000);

			// Check for error condition.
			if (p.HasExited)
			{
				if (p.ExitCode != 0)
				{
					// A negative code prints as two's complement, e.g. -2147024891 shows as
					// 0x80070005.
					Console.WriteLine("Server execution for unregistration failed with error 0x" + p.ExitCode.ToString("X"));
					
					if (args.Length == 0) 
					{
						Console.WriteLine("Click ENTER to continue");
						Console.ReadLine();
					}
				}
			}
			else
			{
				Console.WriteLine("Server still executing for server unregistration");
				
				if (args.Length == 0) 
				{
					Console.WriteLine("Click ENTER to continue");
					Console.ReadLine();
				}
			}
        }
    }
}
