/*
 * A small interactive shell: Main reads lines in a loop, ProcesarComando runs cd, cls/clear, exit
 * and ver itself, and hands any other line to the system shell, /bin/sh -c on Unix-like systems or
 * cmd.exe /c otherwise. The static directorioActual is the shared state: the prompt prints it, cd
 * changes it along with the process working directory, and each external command starts in it.
 * Nothing is redirected, so child processes use this console directly, and the loop waits for each
 * one to end before prompting again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace TerminalHibrida
{
    class Program
    {
        /// <summary>
        /// Only CambiarDirectorio changes this, and only after confirming the target folder exists.
        /// </summary>
        static string directorioActual = Directory.GetCurrentDirectory();
        /// <summary>
        /// A '/' separator is taken to mean a Unix-like system, which picks both the banner text
        /// and the shell used for external commands.
        /// </summary>
        static bool esUnix = Path.DirectorySeparatorChar == '/';

        static void Main(string[] args)
        {
            ConfigurarConsola();

            while (true)
            {
                MostrarPrompt();
                string entrada = Console.ReadLine();
                // ReadLine returns null at the end of input, which ends the shell.
                if (entrada == null) break;

                if (string.IsNullOrWhiteSpace(entrada)) continue;

                ProcesarComando(entrada.Trim());
            }
        }

        static void ConfigurarConsola()
        {
            try {
                // Some consoles throw when the encoding is set; the failure is ignored and the
                // default encoding stays.
                Console.OutputEncoding = Encoding.UTF8;
            } catch { }
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("Shell Hibrida C# [Versión 1.0]");
            Console.WriteLine($"Detectado: {(esUnix ? "Kernel Linux/Unix" : "Windows NT")}");
            Console.ResetColor();
            Console.WriteLine("(c) 2026 - Terminal Inception Edition\n");
        }

        static void MostrarPrompt()
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write(directorioActual);
            Console.ForegroundColor = ConsoleColor.White;
            Console.Write("> ");
        }

        static void ProcesarComando(string entrada)
        {
            // A count of 2 keeps everything after the first space as args, so "cd My Folder" gives
            // "cd" and "My Folder".
            string[] partes = entrada.Split(new[] { ' ' }, 2);
            // Lower-casing only affects matching, so "CD" or "Exit" also reach the built-ins.
            string comando = partes[0].ToLower();
            string args = partes.Length > 1 ? partes[1] : "";

            switch (comando)
            {
                case "cd":
                    CambiarDirectorio(args);
                    break;

                case "cls":
                case "clear":
                    Console.Clear();
                    break;

                case "exit":
                    Environment.Exit(0);
                    break;

                case "ver":
                    Console.WriteLine($"HibridShell v1.0 running on {Environment.OSVersion}");
                    break;

                default:

                    // The whole trimmed line goes on in its original case, command word included.
                    EjecutarEnSistema(entrada);
                    break;
            }
        }

        static void CambiarDirectorio(string nuevaRuta)
        {
            try
            {
                // A bare cd prints the current folder and changes nothing.
                if (string.IsNullOrEmpty(nuevaRuta))
                {
                    Console.WriteLine(directorioActual);
                    return;
                }

                // Path.Combine returns nuevaRuta unchanged when it is rooted, so absolute paths
                // replace the current folder; GetFullPath then collapses ".." and "." segments.
                // Quotes around a typed path are not part of the folder name.
                string rutaCompleta = Path.GetFullPath(Path.Combine(directorioActual, nuevaRuta.Trim('"')));

                if (Directory.Exists(rutaCompleta))
                {
                    directorioActual = rutaCompleta;
                    Directory.SetCurrentDirectory(directorioActual);
                }
                else
                {
                    Console.WriteLine("Error: Ruta no encontrada.");
                }
            }
            catch (Exception ex)
            {
                // Errors from resolving or entering the path are printed and the loop carries on.
                Console.WriteLine($"Error: {ex.Message}");
            }
        }

        static void EjecutarEnSistema(string lineaCompleta)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();

                if (esUnix)
                {

                    psi.FileName = "/bin/sh";
                    // The whole line is handed to sh -c as one argument, exactly as typed.
                    psi.ArgumentList.Add("-c");
                    psi.ArgumentList.Add(lineaCompleta);
                }
                else
                {

                    psi.FileName = "cmd.exe";
                    // cmd parses the text after /c itself.
                    psi.Arguments = $"/c {lineaCompleta}";
                }

                psi.WorkingDirectory = directorioActual;
                // With no redirection, the child reads and writes this console directly.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = false;
                psi.RedirectStandardError = false;

                using (Process p = Process.Start(psi))
                {
                    // Process.Start can return null, and ?. then skips the wait.
                    p?.WaitForExit();
                }
            }
            catch (Exception)
            {
                // This appears only when starting the process throws; a command that runs but
                // fails shows the shell's own error instead.
                Console.WriteLine($"'{lineaCompleta}' no se reconoce como comando o el sistema no tiene shell.");
            }
        }
    }
}
