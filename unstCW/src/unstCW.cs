/*
 * Handles uninstall requests from the command line: each argument of the form "/u=value" first
 * deletes a fixed vendor subkey tree under HKLM\Software if it exists, then starts msiexec in
 * passive mode to uninstall the given value.
 */
using System;
using Microsoft.Win32;

namespace unstCW
{
    class unstCW
    {
        static void Main(string[] args)
        {
            // Unlike args, this array also holds the executable path first, which never matches
            // "/u".
            string[] theParms = Environment.GetCommandLineArgs();

            foreach (string theParm in theParms)
            {
                // The prefix before the first '=' is compared case-insensitively, so "/U=x" also
                // matches.
                if (theParm.Split('=')[0].ToLower() == "/u")
                {
                    //Delete Product Info
                    RegistryKey parentKey = Registry.LocalMachine.OpenSubKey("Software", true);
                    RegistryKey prodKey = Registry.LocalMachine.OpenSubKey(@"Software\EvmeRel Software");
                    if (prodKey != null)
                    {
                        parentKey.DeleteSubKeyTree(@"EvmeRel Software");
                        prodKey.Close();
                        parentKey.Close();
                    }

                    // Takes the text between the first and second '='; "/u={ABC}" yields "{ABC}".
                    string theProd = theParm.Split('=')[1];

                    System.Diagnostics.ProcessStartInfo procStartInfo =
                        new System.Diagnostics.ProcessStartInfo();
                    procStartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\msiexec.exe";
                    // Embedded quotes are removed before wrapping the value in quotes, so a value
                    // with spaces reaches msiexec as one argument.
                    procStartInfo.Arguments = "/passive /uninstall \"" + theProd.Replace("\"", "") + "\"";
                    procStartInfo.UseShellExecute = false;

                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo = procStartInfo;
                    // The process is not waited on, so Main can return while msiexec is still
                    // running.
                    proc.Start();
                }

            }

        }
    }
}
