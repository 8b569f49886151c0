/*
 * Enforces a usage limit and a machine-bound license. IsTrialActive keeps a registry value under
 * the current user that holds a run count and a first-run day, and it increments that value on
 * each call. VerifyLicense reads a text file from the common application data folder and hands it
 * to ValidateRecords. ValidateRecords deserializes the file with the key, checks its date window,
 * and matches it to a local MAC address or to the computer name. Failures raise exceptions
 * carrying the message set for the step that was running.
 */
using App.Records;
using DocumentModel;
using MacAddresses;
using Microsoft.Win32;
using Resources2;
using System;
using System.IO;
using System.Windows.Forms;

namespace TrialStorage {
	internal static class TrialTracker {
		internal static string GetAppDataPath(object folderName) {
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), (string)folderName);
			return path;
		}

		internal static bool AppDataFileExists(object folderName, object fileName) {
			string path = Path.Combine(GetAppDataPath(folderName), (string)fileName);
			return File.Exists(path);
		}

		internal static string ReadAppDataText(object folderName, object fileName) {
			string text = "";
			string path = Path.Combine(GetAppDataPath(folderName), (string)fileName);
			if (File.Exists(path)) {
				text = File.ReadAllText(path);
			}
			// Returns an empty string when the file is absent.
			return text.Trim();
		}

		internal static void WriteAppDataFile(object folderName, object fileName, object text) {
			string path = GetAppDataPath(folderName);
			if (!Directory.Exists(path)) {
				// Creating the folder first lets WriteAllText succeed on the first write.
				Directory.CreateDirectory(path);
			}
			path = Path.Combine(path, (string)fileName);
			File.WriteAllText(path, (string)text);
		}

		/// <summary>
		/// Returns true or throws; it never returns false.
		/// </summary>
		internal static bool IsTrialActive(object valueName) {
			string error = null;
			RegistryKey key = null;
			try {
				try {
					try {
						// An open failure is swallowed, so key stays null and the null check below
						// raises the step message.
						key = Registry.CurrentUser.OpenSubKey(StringTable.Hm6EIAljY9(830), true);
					} catch {
					}
					error = StringTable.Hm6EIAljY9(922);
					if (key == null) {
						throw new Exception(error);
					}
					string stored = (string)key.GetValue((string)valueName);
					int count = 0;
					int firstDay;
					if (stored == null) {
						// On the first run, count starts at 0 and the day is today's OLE
						// Automation date truncated to an integer.
						firstDay = (int)DateTime.Today.ToOADate();
					} else {
						error = StringTable.Hm6EIAljY9(1034);
						string[] parts = stored.Split('.');
						count = int.Parse(parts[0]);
						firstDay = int.Parse(parts[1]);
						DateTime firstDate = DateTime.FromOADate(firstDay);
						error = StringTable.Hm6EIAljY9(1144);
						// Both parts must hold to throw. For example, count 3 after 40 days
						// passes, but count 6 after 31 days throws.
						if (DateTime.Today - firstDate > new TimeSpan(30, 0, 0, 0) || count > 100) {
							if (count > 5) {
								throw new Exception(error);
							}
						}
					}
					error = StringTable.Hm6EIAljY9(1216);
					// The state is saved before returning true, so a first call stores count 1.
					StoreTrialState(valueName, key, count + 1, firstDay);
				} finally {
					if (key != null) {
						key.Close();
					}
				}
			} catch (Exception) {
				// The exception is rethrown unchanged only if no step message was set yet.
				// Otherwise the failing step's message replaces it.
				if (error == null) {
					throw;
				}
				throw new Exception(error);
			}
			return true;
		}

		internal static void StoreTrialState(object valueName, object key, int count, int firstDay) {
			// IsTrialActive splits this value on '.' and parses the count and then the day, so the
			// format must produce that layout.
			string value = string.Format(StringTable.Hm6EIAljY9(1324), count, firstDay);
			((RegistryKey)key).SetValue((string)valueName, value);
		}

		internal static bool VerifyLicense(object folderName, object fileName, object licenseKey) {
			string error = StringTable.Hm6EIAljY9(1342);
			try {
				if (!AppDataFileExists(folderName, fileName)) {
					throw new Exception(error);
				}
				error = StringTable.Hm6EIAljY9(1378);
				string text = ReadAppDataText(folderName, fileName);
				// Clearing error lets messages thrown by ValidateRecords pass through unchanged.
				error = null;
				return ValidateRecords(text, licenseKey);
			} catch (Exception ex) {
				string message = error == null ? ex.Message : error;
				throw new Exception(message);
			}
		}

		internal static bool ValidateRecords(object text, object licenseKey) {
			string error = StringTable.Hm6EIAljY9(1462);
			try {
				DocumentInfo record = (DocumentInfo)RecordSerializer.Deserialize(text, licenseKey);
				DateTime? expiresAt = record.GetUpdatedAt();
				// A missing or MinValue expiry skips both date checks.
				if (expiresAt.HasValue && expiresAt.Value > DateTime.MinValue) {
					error = StringTable.Hm6EIAljY9(1518);
					if (expiresAt.Value < DateTime.Now) {
						throw new Exception(error);
					}
					error = StringTable.Hm6EIAljY9(1570);
					int today = (int)DateTime.Now.ToOADate();
					int createdDay = (int)record.GetCreatedAt().Value.ToOADate();
					// Rejects a record created after today, comparing whole days.
					if (createdDay > today) {
						throw new Exception(error);
					}
				}
				error = StringTable.Hm6EIAljY9(1650);
				bool found = false;
				string[] macAddresses = (string[])MacAddressReader.GetMacAddresses();
				// The search stops at the first MAC address found in the list that record.Tag
				// holds.
				for (int i = 0; i < macAddresses.Length && !found; i++) {
					string[] allowed = (string[])record.Tag;
					for (int j = 0; j < allowed.Length; j++) {
						if (allowed[j] == macAddresses[i]) {
							found = true;
							break;
						}
					}
				}
				// Either a MAC match or a label equal to the computer name is enough to pass.
				if (!found && (string)record.GetLabel() != SystemInformation.ComputerName) {
					throw new Exception(error);
				}
				return true;
			} catch (Exception) {
				// Every failure, including deserialization, becomes the current step's message.
				throw new Exception(error);
			}
		}
	}
}
