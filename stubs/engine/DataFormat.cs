// Stand-in for the record engine's field formatter. A field code's sections and their lengths are the
// "Sections" records (FLDCODE, SECTION, CSLEN) of the data folder's control file TS.CTL; a field that holds all
// sections (section number 0) is shown with its sections joined by '-', the separators typed taken out first; what lies
// past the last section stays in the last section.
using System;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
    public class DataFormat
    {
        const string Separator = "-";

        static List<int> Lengths(IVirtualDataFolder folder, int code)
        {
            SortedList<int, int> sections = new SortedList<int, int>();
            DataFolder df = folder as DataFolder;
            XioRecord rec = df == null ? null : df.ControlRecord("Sections");
            if (rec != null)
                for (bool more = rec.FetchFirst(0, false); more; more = rec.FetchNext(0, false))
                    if (Convert.ToInt32(rec.GetField("FLDCODE")) == code && Convert.ToInt32(rec.GetField("SECTION")) != 0
                        && Convert.ToInt32(rec.GetField("CSLEN")) != 0)
                        sections[Convert.ToInt32(rec.GetField("SECTION"))] = Convert.ToInt32(rec.GetField("CSLEN"));
            return new List<int>(sections.Values);
        }

        static List<string> Split(IVirtualDataFolder folder, int code, string data)
        {
            List<string> pieces = new List<string>();
            int at = 0;
            foreach (int length in Lengths(folder, code))
            {
                pieces.Add(at >= data.Length ? "" : data.Substring(at, Math.Min(length, data.Length - at)));
                at += length;
            }
            return pieces;
        }

        public string FormatField(IVirtualDataFolder folder, int code, int section, string data)
        {
            if (section != 0 || GetNumSections(folder, code) < 2)
                return data;
            string text = UnformatField(folder, code, section, data);
            List<string> pieces = Split(folder, code, text);
            pieces[pieces.Count - 1] += text.Substring(string.Concat(pieces.ToArray()).Length);
            return string.Join(Separator, pieces.ToArray()).TrimEnd(Separator[0]);
        }

        public string UnformatField(IVirtualDataFolder folder, int code, int section, string data)
        {
            return section != 0 || GetNumSections(folder, code) < 2 ? data : data.Replace(Separator, "");
        }

        public string GetSection(IVirtualDataFolder folder, int code, int sectionNumber, int section, string data)
        {
            List<string> pieces = Split(folder, code, UnformatField(folder, code, sectionNumber, data));
            return section >= 1 && section <= pieces.Count ? pieces[section - 1] : "";
        }

        public short GetNumSections(IVirtualDataFolder folder, int code)
        {
            return (short)Lengths(folder, code).Count;
        }
    }
}
