/*
 * Runs the built shell as a child process, feeds it scripted lines on standard input and checks
 * the prompts, banner, errors and exit code it produces. Each test's temporary folder becomes the
 * child's working directory, so expected prompts are built from that path with Prompt. Ejecutar
 * captures both output streams and the exit code. Contar counts how often a piece of text appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TerminalHibrida.Tests
{
    public class ShellTests : IDisposable
    {
        // Each test gets a fresh starting folder, removed when it ends.
        readonly string carpeta = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(carpeta, true);

        static string Prompt(string ruta) => ruta + "> ";

        /// <summary>
        /// Counts non-overlapping matches from the length lost when they are removed: "abab" with
        /// "ab" becomes "", so (4 - 0) / 2 = 2.
        /// </summary>
        static int Contar(string texto, string parte) =>
            (texto.Length - texto.Replace(parte, "").Length) / parte.Length;

        // Starts the built shell in carpeta, writes the lines to its standard input and returns
        // what it printed; a child still running after the time limit, when its input has ended,
        // is killed and fails the test.
        (string salida, string error, int codigo) Ejecutar(params string[] lineas)
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "TerminalHibrida.dll")}\"")
            {
                WorkingDirectory = carpeta,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Without TERM, a "clear" that reached /bin/sh would complain on standard error.
            psi.Environment.Remove("TERM");
            using var p = Process.Start(psi)!;
            // Both streams start draining before any input is written, so a child filling one pipe
            // cannot stall while the test waits on the other.
            var salida = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            foreach (string linea in lineas) p.StandardInput.WriteLine(linea);
            p.StandardInput.Close();
            // The limit is 20000 ms.
            if (!p.WaitForExit(20000))
            {
                p.Kill(true);
                Assert.Fail("El programa no terminó a tiempo.");
            }
            return (salida.Result, error.Result, p.ExitCode);
        }

        [Fact]
        public void InicioMuestraBannerYPromptYLineaVaciaSoloDaOtroPrompt()
        {
            var (salida, _, _) = Ejecutar("", "exit");

            Assert.Contains("Detectado: Kernel Linux/Unix", salida);
            // A prompt is printed before each line is read, so the empty line and "exit" each meet
            // one prompt, and nothing follows the second.
            Assert.EndsWith("Edition\n\n" + Prompt(carpeta) + Prompt(carpeta), salida);

            // At the end of input, without "exit", the shell ends too.
            var (salidaSinExit, _, codigo) = Ejecutar("echo hola");
            Assert.Equal(0, codigo);
            // After "hola" a new prompt appears, then the end of input closes the shell with exit
            // code 0.
            Assert.EndsWith(Prompt(carpeta) + "hola\n" + Prompt(carpeta), salidaSinExit);
        }

        [Fact]
        public void CdCambiaLaCarpetaDelPrompt()
        {
            string otra = Directory.CreateDirectory(Path.Combine(carpeta, "otra")).FullName;
            string conEspacio = Directory.CreateDirectory(Path.Combine(carpeta, "con espacio")).FullName;

            var (salida, _, _) = Ejecutar($"cd {otra}", "cd ..", "cd con espacio", "cd", "cd no-existe", "exit");

            // Trace: start, the absolute path, "..", a name containing a space read as one path,
            // and bare "cd" printing the current folder. The last prompt is unchanged after the
            // failed "cd".
            Assert.EndsWith(Prompt(carpeta) + Prompt(otra) + Prompt(carpeta) + Prompt(conEspacio)
                + conEspacio + "\n" + Prompt(conEspacio)
                + "Error: Ruta no encontrada.\n" + Prompt(conEspacio), salida);
        }

        [Fact]
        public void OtraLineaVaAlShellDelSistemaEnLaCarpetaActual()
        {
            string sub = Directory.CreateDirectory(Path.Combine(carpeta, "sub")).FullName;

            var (salida, error, _) = Ejecutar("cd sub", "pwd", "echo \"a  b\"", "exit");

            Assert.Equal("", error);
            // The relative "cd sub" resolves against the current folder, and pwd confirms the
            // system shell runs there. The quoted double space survives.
            Assert.EndsWith(Prompt(sub) + sub + "\n" + Prompt(sub) + "a  b\n" + Prompt(sub), salida);
        }

        [Fact]
        public void VerMuestraLaVersionEnCualquierMayuscula()
        {
            var (salida, error, _) = Ejecutar("ver", "VER", "exit");

            Assert.Equal("", error);
            Assert.Equal(2, Contar(salida, "HibridShell v1.0 running on "));
        }

        [Fact]
        public void ExitTerminaConCodigoCeroYNoSigueLeyendo()
        {
            var (salida, _, codigo) = Ejecutar("exit", "echo despues");

            Assert.Equal(0, codigo);
            // Reading stops at "exit", so the later line never runs.
            Assert.DoesNotContain("despues", salida);
        }

        [Fact]
        public void ClsYClearNoLleganAlShellDelSistema()
        {
            var (salida, error, _) = Ejecutar("cls", "clear", "exit");

            Assert.Equal("", error);
            // Exactly three prompts are expected: at start, after "cls" and after "clear". An
            // empty standard error suggests neither reached the system shell.
            Assert.Equal(3, Contar(salida, Prompt(carpeta)));
        }
    }
}
