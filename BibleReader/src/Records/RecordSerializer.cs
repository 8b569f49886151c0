using System;
using System.Globalization;
using System.Text;
using DocumentModel;
using RijndaelCrypto;
using Utils;

namespace App.Records
{
    /// <summary>
    /// Writes a machine ID from the licence form's DocumentInfo and reads a licence back into one.
    /// Both are '|' separated text, encrypted with the product key and written as hex, as
    /// EasyScript's Licensing does. Each starts with its own kind, so a machine ID is never read as
    /// a licence:
    ///   MachineID|version|registered to|contact|e-mail|computer|MAC count|MACs...
    ///   License|version|registered to|contact|e-mail|computer|transaction ID|issue date|expiry date|MAC count|MACs...
    /// Dates are OLE Automation dates; an empty one is no date.
    /// </summary>
    internal static class RecordSerializer
    {
        private const string MACHINE_ID = "MachineID";
        private const string LICENSE = "License";

        internal static object SerializeRecord(object record, object productKey)
        {
            DocumentInfo info = (DocumentInfo)record;
            string[] macs = (string[])info.Tag;
            StringBuilder text = new StringBuilder(MACHINE_ID);
            foreach (string part in new[] { info.Version, info.GetOwner(), info.GetPath(), info.GetCategory(), info.GetLabel(), macs.Length.ToString() })
                text.Append('|').Append(part);
            foreach (string mac in macs)
                text.Append('|').Append(mac);
            byte[] data = RijndaelHelper.EncryptBytes(RijndaelHelper.BuildRijndaelFromKeyString(productKey), text.ToString());
            return HexEncoding.ToString(data);
        }

        /// <summary>
        /// Throws when the text is not a licence made with this product key.
        /// </summary>
        internal static object Deserialize(object text, object productKey)
        {
            int discarded;
            byte[] data = HexEncoding.GetBytes((string)text, out discarded);
            string[] parts = RijndaelHelper.DecryptToString(RijndaelHelper.BuildRijndaelFromKeyString(productKey), data).Split('|');
            if (parts[0] != LICENSE)
                throw new FormatException("The text is not a license key");

            DocumentInfo info = new DocumentInfo();
            info.Version = parts[1];
            info.SetOwner(parts[2]);
            info.SetPath(parts[3]);
            info.SetCategory(parts[4]);
            info.SetLabel(parts[5]);
            info.SetComment(parts[6]);
            info.SetCreatedAt(ReadDate(parts[7]));
            info.SetUpdatedAt(ReadDate(parts[8]));
            string[] macs = new string[int.Parse(parts[9], CultureInfo.InvariantCulture)];
            Array.Copy(parts, 10, macs, 0, macs.Length);
            info.Tag = macs;
            return info;
        }

        private static DateTime? ReadDate(string text)
        {
            if (text.Length == 0)
                return null;
            return DateTime.FromOADate(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }
}
