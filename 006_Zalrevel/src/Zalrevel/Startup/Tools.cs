/*
 * Shared static helpers for the startup code. They turn enum values into display text, read typed
 * app settings, pull one regex capture, read whole files and find or kill processes. They also
 * round-trip objects through XML, show WPF message boxes and keep most-recently-used lists in user
 * settings. SaveRecent and GetRecent work as a pair: SaveRecent moves an entry to the front of one
 * of four settings collections, and GetRecent turns that same collection into a rank lookup. The
 * process helpers chain, with IsAlreadyRunning or TryKillLocalServer collecting process ids that
 * KillProcesses then ends. The only shared state is the AppSettings reference.
 */
using Zalrevel.Wlan;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Zalrevel.Startup
{
    public static class Tools
    {
        /// <summary>
        /// Picks display text in three tiers: a resource string keyed "EnumTypeName_Value", then
        /// the Description attribute, then the bare member name. The value must match a declared
        /// member name, because its field is looked up by ToString().
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
            // For example, Color.Red gives the key "Color_Red". If the resources hold "Rot" under
            // that key, the result is "Rot". If the key is missing, the text falls back to "Red"
            // and then to the attribute's text, if there is an attribute.
            string enumResourceName = value.GetType().Name + "_" + value.ToString();
            string enumResource = WifiNetworkSelector.Properties.Resources.ResourceManager.GetString(enumResourceName);
            string fieldDescription = string.IsNullOrEmpty(enumResource) ? enumResourceName : enumResource;
            // A missing resource falls back to the enum name, which then falls through to the
            // attribute, if there is one. A resource whose text equals the enum name also ends up
            // at the attribute.
            if (fieldDescription == null || fieldDescription == enumResourceName)
                fieldDescription = value.ToString();
            // This step is reached both when the resource was missing and when its text happened
            // to equal the member name.
            if ((fieldDescription == null || fieldDescription == value.ToString()) && attribute != null)
                fieldDescription = attribute.Description;
            return fieldDescription;
        }

        /// <summary>
        /// Converts the raw config string with Convert.ChangeType, so "5" becomes 5 for int. The
        /// default is used only when the key is absent. A present value that cannot be converted
        /// throws instead of returning the default.
        /// </summary>
        public static T GetAppSettingOrDefault<T>(string settingName, T defaultValue)
        {
            var val = AppSettings[settingName];
            if (val != null)
                return (T)Convert.ChangeType(val, typeof(T));

            return defaultValue;
        }

        /// <summary>
        /// Same as GetAppSettingOrDefault, but an absent key yields default(T), such as null, 0 or
        /// false.
        /// </summary>
        public static T GetAppSetting<T>(string settingName)
        {
            var val = AppSettings[settingName];
            if (val != null)
                return (T)Convert.ChangeType(val, typeof(T));

            return default(T);
        }

        /// <summary>
        /// Shared reference to the app.config appSettings section, read by both typed getters
        /// above.
        /// </summary>
        public static NameValueCollection AppSettings = ConfigurationManager.AppSettings;

        /// <summary>
        /// Returns the first capture group's text only when the group collection has exactly two
        /// entries: the whole match plus one group. A pattern with no groups or with more than one
        /// group always gives null.
        /// </summary>
        public static string GetRegex(string page, string pattern)
        {
            Match match = Regex.Match(page, pattern);
            if (match.Groups.Count == 2)
                return match.Groups[1].Value;
            return null;
        }

        /// <summary>
        /// Lists every declared member of an enum by reflecting its public static fields and
        /// parsing each field name back into a value. Aliases that share a numeric value parse to
        /// the same value, so the list can hold equal entries.
        /// </summary>
        public static List<Enum> GetNames(Type enumType)
        {
            List<Enum> values = new List<Enum>();
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo field in fields)
                values.Add((Enum)Enum.Parse(enumType, field.Name, true));

            return values;
        }

        /// <summary>
        /// Generic form of GetNames. T must be an enum type, or Enum.Parse throws.
        /// </summary>
        public static List<T> GetNames<T>()
        {
            Type enumType = typeof(T);
            List<T> values = new List<T>();
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo field in fields)
                values.Add((T)Enum.Parse(enumType, field.Name, true));

            return values;
        }

        /// <summary>
        /// Reads a whole file into memory. It returns false with data left null when the file does
        /// not exist or any read error occurs. An empty file gives true and an empty array.
        /// </summary>
        public static bool ReadFile(string path, out byte[] data)
        {
            data = null;

            try
            {
                MemoryStream ms = new MemoryStream();
                if (!File.Exists(path))
                    return false;

                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Copies in 4096-byte chunks until Read returns 0, so a 10000-byte file takes
                    // three reads of 4096, 4096 and 1808 bytes.
                    byte[] buffer = new Byte[4096];
                    int read = fileStream.Read(buffer, 0, buffer.Length);
                    while (read > 0)
                    {
                        ms.Write(buffer, 0, read);
                        read = fileStream.Read(buffer, 0, buffer.Length);
                    }
                }

                data = ms.ToArray();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches ProcessName, which has no ".exe" suffix, by exact and case-sensitive
        /// List.Contains. The out list is always created, even when nothing matches.
        /// </summary>
        public static bool IsRunning(List<string> checkProcessNames, out List<Process> runningProcesses)
        {
            Process[] processes = Process.GetProcesses();
            runningProcesses = new List<Process>();
            foreach (Process process in processes)
            {
                if (checkProcessNames.Contains(process.ProcessName))
                {
                    runningProcesses.Add(process);
                }
            }
            return runningProcesses.Count > 0;
        }

        /// <summary>
        /// Finds other processes with the same name as this one, excluding this process by id. The
        /// ids are returned so the caller can pass them to KillProcesses.
        /// </summary>
        public static bool IsAlreadyRunning(out List<int> pids)
        {
            pids = new List<int>();

            Process currentProcess = Process.GetCurrentProcess();
            if (currentProcess == null)
            {
                Log.Info("Unable to get current process");
                return false;
            }

            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (currentProcess.Id != process.Id)
                {
                    Log.Info("Old process is still running: {0}", process.Id);
                    pids.Add(process.Id);
                }
            }
            return pids.Count > 0;
        }

        /// <summary>
        /// Kills each id in turn and waits up to 10 seconds for each to exit. A timeout marks the
        /// result as failed but does not stop the loop, so the method returns true only if every
        /// process exited in time.
        /// </summary>
        public static bool KillProcesses(List<int> pids)
        {
            bool fail = false;
            foreach (int pid in pids)
            {
                Log.Info("KillProcesses: {0}", pid);
                Process process = Process.GetProcessById(pid);
                if (process == null)
                {
                    Log.Info("Unable to get the process to kill");
                    return true;
                }

                // Changed from CloseMainWindow since that fails when no windows open
                process.Kill();
                // Kill only requests termination; WaitForExit confirms the process is gone before
                // the next id is handled.
                if (!process.WaitForExit(10000))
                {
                    Log.Info("Failed to kill process {0}", process.Id);
                    fail = true;
                }
                else
                {
                    Log.Info("Killed process: {0}", process.Id);
                }
            }
            return !fail;
        }

        /// <summary>
        /// Acts only when no process named devenv is running. In that case it kills every ri_app
        /// process and returns true only if at least one was found and all exited in time.
        /// </summary>
        public static bool TryKillLocalServer()
        {
            bool killed = false;
            if (Process.GetProcessesByName("devenv").Length == 0)
            {
                Process[] processes = Process.GetProcessesByName("ri_app");
                List<int> pids = new List<int>();
                foreach (Process process in processes)
                {
                    pids.Add(process.Id);
                }

                if (pids.Count > 0)
                {
                    Log.Info("Local Simulation Engine process was still running!");
                    killed = KillProcesses(pids);
                    // The 1.5-second pause after a successful kill gives the system time to settle
                    // before the caller continues.
                    if (killed)
                        Thread.Sleep(1500);
                }
            }
            return killed;
        }

        /// <summary>
        /// Single-character marker that stands in for any line break in strings passed on by
        /// ReplaceNewLines.
        /// </summary>
        private const string NewLine = "£";

        /// <summary>
        /// "\r\n" is replaced before "\n" and "\r" so that a Windows line break becomes one marker,
        /// not two. For example, "a\r\nb\nc" becomes "a£b£c". Null input gives "".
        /// </summary>
        public static string ReplaceNewLines(string result)
        {
            if (result == null)
                return "";

            // Use some easy to spot marker, make the other end replace newlines with env <br/>
            return result.Replace("\r\n", NewLine).Replace("\n", NewLine).Replace("\r", NewLine);
        }

        /// <summary>
        /// Serializes to an indented fragment with no XML declaration. Line breaks inside values
        /// are written as character entities, so they survive being read back.
        /// </summary>
        public static string ToXml<T>(T t) where T : class
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.OmitXmlDeclaration = true;
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xmlns:xsi and xmlns:xsd attributes to the root element.
            ns.Add("", "");

            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            XmlAttributes attr = new XmlAttributes();
            attr.XmlIgnore = true;

            // The overrides object passed here holds no entries, so the type's own XML attributes
            // decide the output.
            XmlSerializer serializer = new XmlSerializer(typeof(T), overrides);
            StringWriter sw = new StringWriter();
            using (XmlWriter xmlWriter = XmlWriter.Create(sw, xmlWriterSettings))
            {
                serializer.Serialize(xmlWriter, t, ns);
            }
            return sw.ToString();
        }

        /// <summary>
        /// Inverse of ToXml. The result is the deserialized object cast with "as", so a root of
        /// another type yields null rather than a cast exception.
        /// </summary>
        public static T FromXml<T>(string xml) where T : class
        {
            object o = null;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader sr = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(sr))
            {
                o = serializer.Deserialize(xmlReader);
            }
            return (o as T);
        }

        /// <summary>
        /// Uses the WPF main window's title as the caption. Any exception while reading it, such as
        /// having no current application or no main window, leaves the caption empty.
        /// </summary>
        public static void MessageBox(string message)
        {
            string caption = "";
            try
            {
                caption = System.Windows.Application.Current.MainWindow.Title;
            }
            catch
            {

            }
            System.Windows.MessageBox.Show(message, caption);
        }

        /// <summary>
        /// Returns true only when OK is chosen; Cancel or closing the dialog returns false.
        /// </summary>
        public static bool MessageBoxOkCancel(string message)
        {
            string caption = "";
            try
            {
                caption = System.Windows.Application.Current.MainWindow.Title;
            }
            catch
            {

            }

            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OKCancel);
            bool success = result == System.Windows.MessageBoxResult.OK;
            return success;
        }

        /// <summary>
        /// Maps each entry of the chosen recent list to its position, where 0 is the most recent.
        /// For [A, B, C] the result is A→0, B→1, C→2. An unknown type gives null, and a missing
        /// collection gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, int> GetRecent(RecentType recentType)
        {
            StringCollection coll;
            switch (recentType)
            {
                case RecentType.SelectedVirtualSimulators:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedVirtualSimulators;
                    break;
                case RecentType.SelectedSimulators:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedSimulators;
                    break;
                case RecentType.SelectedDebriefers:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedDebriefers;
                    break;
                case RecentType.SelectedProfiles:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedProfiles;
                    break;
                default:
                    return null;
            }

            if (coll == null)
                coll = new StringCollection();

            Dictionary<string, int> dict = new Dictionary<string, int>();
            int i = 0;
            // Dictionary.Add throws on a repeated string. SaveRecent keeps each list free of
            // repeats by removing an existing copy before inserting it again.
            foreach (string s in coll)
                dict.Add(s, i++);
            return dict;
        }

        /// <summary>
        /// Upper bound on entries kept per recent list; older entries are dropped from the end.
        /// </summary>
        private const int MaxRecent = 10;

        /// <summary>
        /// Moves an entry to the front of its list. For example, saving B into [A, B, C] gives [B,
        /// A, C]. Saving X into a full list of 10 puts X first and drops the oldest entry.
        /// </summary>
        public static void SaveRecent(RecentType recentType, string recent)
        {
            StringCollection coll = null;
            switch (recentType)
            {
                case RecentType.SelectedVirtualSimulators:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedVirtualSimulators;
                    break;
                case RecentType.SelectedSimulators:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedSimulators;
                    break;
                case RecentType.SelectedDebriefers:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedDebriefers;
                    break;
                case RecentType.SelectedProfiles:
                    coll = ElteNo.Properties.ElteNoSettings.Default.RecentSelectedProfiles;
                    break;
                default:
                    return;
            }
            if (coll == null)
                coll = new StringCollection();
            else if (coll.Contains(recent))
                coll.Remove(recent);
            // Insert at index 0 keeps the list ordered newest first, which is the ranking
            // GetRecent relies on.
            coll.Insert(0, recent);
            while (coll.Count > MaxRecent)
                coll.RemoveAt(coll.Count - 1);

            // Assigning the collection back is needed when a new one was created above, because
            // that one is not yet held by the settings. Save then persists the user settings.
            switch (recentType)
            {
                case RecentType.SelectedVirtualSimulators:
                    ElteNo.Properties.ElteNoSettings.Default.RecentSelectedVirtualSimulators = coll;
                    break;
                case RecentType.SelectedSimulators:
                    ElteNo.Properties.ElteNoSettings.Default.RecentSelectedSimulators = coll;
                    break;
                case RecentType.SelectedDebriefers:
                    ElteNo.Properties.ElteNoSettings.Default.RecentSelectedDebriefers = coll;
                    break;
                case RecentType.SelectedProfiles:
                    ElteNo.Properties.ElteNoSettings.Default.RecentSelectedProfiles = coll;
                    break;
                default:
                    return;
            }
            ElteNo.Properties.ElteNoSettings.Default.Save();
        }

        /// <summary>
        /// Selects which of the four settings collections the recent-list methods read and write.
        /// </summary>
        public enum RecentType
        {
            SelectedVirtualSimulators,
            SelectedSimulators,
            SelectedDebriefers,
            SelectedProfiles
        }

        /// <summary>
        /// Builds an IEqualityComparer from delegates so that LINQ methods such as Distinct can use
        /// ad-hoc equality. The hash delegate must give equal hashes for items the compare delegate
        /// calls equal.
        /// </summary>
        public class LambdaComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> lambdaComparer;
            private readonly Func<T, int> lambdaHash;

            /// <summary>
            /// The constant hash of 0 satisfies that rule for any comparison. It puts every item
            /// into one bucket, so hashed lookups fall back to calling the compare delegate on each
            /// item.
            /// </summary>
            public LambdaComparer(Func<T, T, bool> lambdaComparer) :
                this(lambdaComparer, o => 0)
            {
            }

            public LambdaComparer(Func<T, T, bool> lambdaComparer, Func<T, int> lambdaHash)
            {
                if (lambdaComparer == null)
                    throw new ArgumentNullException("lambdaComparer");
                if (lambdaHash == null)
                    throw new ArgumentNullException("lambdaHash");

                this.lambdaComparer = lambdaComparer;
                this.lambdaHash = lambdaHash;
            }

            public bool Equals(T x, T y)
            {
                return lambdaComparer(x, y);
            }

            public int GetHashCode(T obj)
            {
                return lambdaHash(obj);
            }
        }

        /// <summary>
        /// Widens a WinForms combo's drop-down list so that its longest item text fits, but never
        /// beyond the width of the screen area that holds the combo.
        /// </summary>
        public static void UpdateDropDownWidth(System.Windows.Forms.ComboBox combo)
        {
            Graphics g = combo.CreateGraphics();
            float newWidth = 0;
            foreach (object s in combo.Items)
            {
                // WPF ComboBoxItem entries are measured by the string form of their Content; any
                // other item is measured by ToString().
                string ss = s is System.Windows.Controls.ComboBoxItem ? ((System.Windows.Controls.ComboBoxItem)s).Content.ToString() : s.ToString();
                newWidth = Math.Max(newWidth, g.MeasureString(ss, combo.Font).Width);
            }
            // Adds 20 pixels to the longest measured text, leaving room beyond the text itself. An
            // empty list therefore gives a width of 20.
            newWidth += 20;

            // Workaround for bug in .net 4.0 and win8: http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/df493dbf-be0d-4691-9e42-175e3d7d0df9
            int dropDownWidth = (int)decimal.Round((decimal)(newWidth), 0);
            // Validate against screen width
            if (dropDownWidth > Screen.GetWorkingArea(combo).Width)
                dropDownWidth = Screen.GetWorkingArea(combo).Width;
            // The Graphics object from CreateGraphics is disposed only after the width has been
            // set.
            combo.DropDownWidth = dropDownWidth;
            g.Dispose();
        }
    }
}
