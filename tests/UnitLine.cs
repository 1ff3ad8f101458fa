using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ConfiguratorLpg.Tests
{
    /// <summary>
    /// Test helper, not a test: the unit stand-in (stubs/unit.py) on a socat line started by
    /// stubs/unit-line.sh, linked at <see cref="PortName"/>. Seeds are "REG=VALUE" (register) or
    /// "cREG=VALUE" (bit). Needs the modemlines.so shim in LD_PRELOAD, as the test command gives.
    /// </summary>
    public sealed class UnitLine : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();
        private readonly List<string> _errors = new List<string>();

        public UnitLine(params string[] seeds) : this(1, null, seeds) { }

        /// <param name="link">Where the line is linked; null gives a unique path under /tmp.</param>
        public UnitLine(int slave, string link, params string[] seeds)
        {
            var preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "";
            if (!preload.Contains("modemlines.so"))
                throw new InvalidOperationException("LD_PRELOAD lacks stubs/build/modemlines.so, so SerialPort cannot open the line; "
                    + "run the tests as: bash stubs/unit-line.sh -- xvfb-run -a dotnet test ConfiguratorLpg.sln");

            PortName = link ?? "/tmp/lpg-unit-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var root = Path.GetDirectoryName(new Uri(typeof(UnitLine).Assembly.CodeBase).LocalPath);
            while (root != null && !File.Exists(Path.Combine(root, "ConfiguratorLpg.sln")))
                root = Path.GetDirectoryName(root);
            if (root == null) throw new InvalidOperationException("ConfiguratorLpg.sln not found above the test assembly");

            // setsid puts the script, socat and unit.py in a process group of their own, stopped together.
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("setsid",
                    $"bash stubs/unit-line.sh --link \"{PortName}\" --slave {slave} {string.Join(" ", seeds)}")
                {
                    WorkingDirectory = root,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                },
            };
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add(e.Data); Monitor.PulseAll(_lines); } };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_errors) _errors.Add(e.Data); };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            var until = DateTime.Now.AddSeconds(10);
            while (!File.Exists(PortName))
            {
                if (_process.HasExited || DateTime.Now > until)
                {
                    Dispose();
                    lock (_errors)
                        throw new TimeoutException($"The unit stand-in did not link {PortName}: " + string.Join(" ", _errors));
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>The line's end for the program (a link to a pseudo-terminal).</summary>
        public string PortName { get; }

        /// <summary>What the stand-in printed so far: "&lt;- request" and "-&gt; reply" in hex.</summary>
        public string[] Lines
        {
            get { lock (_lines) return _lines.ToArray(); }
        }

        /// <summary>Waits for a printed line containing <paramref name="text"/> and returns it.</summary>
        public string WaitForLine(string text, int timeoutMs = 5000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (_lines)
            {
                while (true)
                {
                    var line = _lines.Find(l => l.Contains(text));
                    if (line != null) return line;
                    var left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException($"The unit stand-in printed no line with \"{text}\"; it printed: " + string.Join(" | ", _lines));
                    Monitor.Wait(_lines, left);
                }
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                kill(-_process.Id, 15);
                if (!_process.WaitForExit(5000))
                {
                    kill(-_process.Id, 9);
                    _process.WaitForExit(2000);
                    File.Delete(PortName);
                }
            }
            _process.Dispose();
        }
    }
}
