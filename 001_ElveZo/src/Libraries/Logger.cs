/*
 * Appends timestamped entries to per-day log files in a Logs folder under the application base
 * directory, creating the folder on every write. Error, info and debug entries share one file
 * named by the current date, while slow-operation entries go to a separate performance file. Debug
 * entries are written only when a debug.txt file exists beside the application. Every write holds
 * one shared lock and swallows any exception, so a failed write is lost without notice.
 * PerformanceTimer measures from its construction to Dispose and hands the elapsed time to the
 * performance log.
 */
using System;
using System.IO;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Statische Logging-Klasse für ElveZo.
    /// Schreibt strukturierte Log-Dateien mit Zeitstempel, Stack Traces und Performance-Metriken.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Shared by every writing method, so appends from different threads of this process to the
        /// same day's file do not interleave.
        /// </summary>
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Recomputed on each access rather than stored in a field.
        /// </summary>
        private static string LogPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            }
        }

        /// <summary>
        /// Prüft ob Debug-Modus aktiv ist (debug.txt existiert im App-Verzeichnis).
        /// </summary>
        private static bool? _isDebugMode;
        public static bool IsDebugMode
        {
            get
            {
                // Null means not yet checked: the file test runs on the first read, and its result
                // is reused until ResetDebugModeCache clears it, so creating or deleting debug.txt
                // later has no effect before then.
                if (!_isDebugMode.HasValue)
                {
                    var debugFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "debug.txt");
                    _isDebugMode = File.Exists(debugFile);
                    if (_isDebugMode.Value)
                    {
                        // LogInfo does not read IsDebugMode, so logging from inside this getter
                        // cannot recurse.
                        LogInfo("=== DEBUG-MODUS AKTIVIERT (debug.txt gefunden) ===");
                    }
                }
                return _isDebugMode.Value;
            }
        }

        /// <summary>
        /// Setzt Debug-Modus-Flag zurück (für Tests).
        /// </summary>
        public static void ResetDebugModeCache()
        {
            // The next IsDebugMode read checks for debug.txt again and, if the file is found,
            // writes the activation notice again.
            _isDebugMode = null;
        }

        /// <summary>
        /// Loggt einen Fehler mit Ausnahme-Details und Stack Trace.
        /// </summary>
        /// <param name="message">Fehlermeldung</param>
        /// <param name="ex">Exception (optional)</param>
        public static void LogError(string message, Exception? ex = null)
        {
            try
            {
                lock (_lockObject)
                {
                    // CreateDirectory does nothing when the folder already exists, so calling it
                    // on every write keeps logging working even if the folder was removed in the
                    // meantime.
                    Directory.CreateDirectory(LogPath);
                    
                    // The name carries today's date, so a new file starts each calendar day,
                    // following the pattern ElveZo_yyyy-MM-dd.log.
                    string fileName = $"ElveZo_{DateTime.Now:yyyy-MM-dd}.log";
                    string path = Path.Combine(LogPath, fileName);

                    string logEntry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] ERROR: {message}";
                    
                    // Only the direct InnerException is written; exceptions nested deeper than
                    // that are left out.
                    if (ex != null)
                    {
                        logEntry += $"\n  Exception: {ex.GetType().FullName}";
                        logEntry += $"\n  Message: {ex.Message}";
                        if (!string.IsNullOrEmpty(ex.StackTrace))
                        {
                            logEntry += $"\n  StackTrace:\n{ex.StackTrace}";
                        }
                        if (ex.InnerException != null)
                        {
                            logEntry += $"\n  Inner Exception: {ex.InnerException.GetType().FullName}";
                            logEntry += $"\n  Inner Message: {ex.InnerException.Message}";
                            if (!string.IsNullOrEmpty(ex.InnerException.StackTrace))
                            {
                                logEntry += $"\n  Inner StackTrace:\n{ex.InnerException.StackTrace}";
                            }
                        }
                    }
                    
                    // A line of 80 dashes closes each error entry so a multi-line stack trace
                    // stays apart from the next entry; the line breaks here are a bare \n rather
                    // than Environment.NewLine.
                    logEntry += $"\n{new string('-', 80)}\n";
                    File.AppendAllText(path, logEntry);
                }
            }
            catch
            {
                // Fail silent - Logging darf App nicht zum Absturz bringen
            }
        }

        /// <summary>
        /// Loggt eine Debug-Information (nur wenn IsDebugMode = true).
        /// </summary>
        /// <param name="message">Debug-Nachricht</param>
        public static void LogDebug(string message)
        {
            // Checked before taking the lock, so with debug mode off a call costs only the cached
            // flag read, plus the file check on the very first call.
            if (!IsDebugMode) return;

            try
            {
                lock (_lockObject)
                {
                    Directory.CreateDirectory(LogPath);
                    
                    string fileName = $"ElveZo_{DateTime.Now:yyyy-MM-dd}.log";
                    string path = Path.Combine(LogPath, fileName);

                    string logEntry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] DEBUG: {message}\n";
                    File.AppendAllText(path, logEntry);
                }
            }
            catch
            {
                // Fail silent
            }
        }

        /// <summary>
        /// Loggt eine Info-Nachricht.
        /// </summary>
        /// <param name="message">Info-Nachricht</param>
        public static void LogInfo(string message)
        {
            try
            {
                lock (_lockObject)
                {
                    Directory.CreateDirectory(LogPath);
                    
                    string fileName = $"ElveZo_{DateTime.Now:yyyy-MM-dd}.log";
                    string path = Path.Combine(LogPath, fileName);

                    string logEntry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] INFO: {message}\n";
                    File.AppendAllText(path, logEntry);
                }
            }
            catch
            {
                // Fail silent
            }
        }

        /// <summary>
        /// Loggt eine Performance-Warnung (wenn Operation langsamer als Schwelle).
        /// </summary>
        /// <param name="operation">Name der Operation</param>
        /// <param name="milliseconds">Ausführungszeit in ms</param>
        /// <param name="thresholdMs">Schwellenwert in ms</param>
        public static void LogPerformance(string operation, long milliseconds, int thresholdMs)
        {
            // Only durations strictly above the threshold are written: with thresholdMs 500, a 500
            // ms run is dropped and a 501 ms run is logged.
            if (milliseconds <= thresholdMs) return;

            try
            {
                lock (_lockObject)
                {
                    Directory.CreateDirectory(LogPath);
                    
                    // Slow operations go to their own daily file, and the entry carries only the
                    // time of day because the date is already in the file name.
                    string fileName = $"ElveZo_Performance_{DateTime.Now:yyyy-MM-dd}.log";
                    string path = Path.Combine(LogPath, fileName);

                    string logEntry = $"[{DateTime.Now:HH:mm:ss}] SLOW: {operation} dauerte {milliseconds}ms (Schwellenwert: {thresholdMs}ms)\n";
                    File.AppendAllText(path, logEntry);
                }
            }
            catch
            {
                // Fail silent
            }
        }

        /// <summary>
        /// Räumt alte Log-Dateien auf (behält nur die letzten X Tage).
        /// </summary>
        /// <param name="days">Anzahl der Tage zum Behalten (default: 30)</param>
        public static void CleanupOldLogs(int days = 30)
        {
            try
            {
                if (!Directory.Exists(LogPath)) return;

                // Age is judged by each file's creation time, not the date in its name; with days
                // 30 a file created 31 days ago is deleted, and days 0 or less puts the cutoff at
                // or after now, so every matching file created before it goes.
                var cutoffDate = DateTime.Now.AddDays(-days);
                // The pattern also matches the ElveZo_Performance_ files, so both kinds are
                // cleaned up.
                var logFiles = Directory.GetFiles(LogPath, "ElveZo_*.log");

                foreach (var file in logFiles)
                {
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.CreationTime < cutoffDate)
                    {
                        // A failed delete ends the loop through the outer catch, so the remaining
                        // old files stay until the next call.
                        File.Delete(file);
                    }
                }
            }
            catch
            {
                // Fail silent
            }
        }
    }

    /// <summary>
    /// Helper-Klasse für Performance-Messungen.
    /// </summary>
    public class PerformanceTimer : IDisposable
    {
        private readonly System.Diagnostics.Stopwatch _stopwatch;
        private readonly string _operation;
        private readonly int _warnThresholdMs;

        /// <summary>
        /// Timing starts in the constructor and ends in Dispose, so wrapping the work in a using
        /// block measures exactly that block.
        /// </summary>
        public PerformanceTimer(string operation, int warnThresholdMs = 500)
        {
            _operation = operation;
            _warnThresholdMs = warnThresholdMs;
            _stopwatch = System.Diagnostics.Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            // ElapsedMilliseconds counts whole milliseconds, so a 500.9 ms run reads as 500 and,
            // with the default threshold of 500, is not logged.
            Logger.LogPerformance(_operation, _stopwatch.ElapsedMilliseconds, _warnThresholdMs);
        }
    }
}
