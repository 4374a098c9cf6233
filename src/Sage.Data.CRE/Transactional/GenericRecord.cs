/*
 * Binds a typed object to a record of a data folder file: a mapper names the object's fields and
 * copies values between it and the record buffer by field name. Keyed fetches (EQ, GE, GT) first
 * write the key's fields from Data into the buffer. Each of the eight positional and keyed fetches
 * reloads Data when it succeeds, including links and notes if the mapper supports them. Insert and
 * Update push Data into the buffer before writing, and most other members delegate straight to the
 * wrapped record. A null mapper turns all copying off.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
    public class GenericRecord<T> : IVirtualRecord
    {
        private T _data; /* the object this record is helping to store */
        private XioRecord _record; /* underlying, non-generic record object */
        private IVirtualDataFolder _vdf;
        private XioDictionary _dict;
        private IDataMapper _mapper;
        /// <summary>
        /// Filled on first use from the mapper and then reused, so later changes to the mapper's
        /// field list are not seen; key field lists are not cached here.
        /// </summary>
        private List<string> _dataMapperFields; /* just cache the data mapper stuff */

        /// <summary>
        /// Data is not assigned here; it holds T's default until the caller sets it, and fetches
        /// and writes read or fill whatever object is current.
        /// </summary>
        public GenericRecord(int fileNum, IVirtualDataFolder df, int recNum, IDataMapper mapper)
        {
            _vdf = df;
            _dict = new XioDictionary(_vdf, fileNum);
            _record = new XioRecord(df, fileNum, recNum, _dict);
            _mapper = mapper;
        }

        /// <summary>
        /// The Data to be represented
        /// </summary>
        public T Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public void GetDataFromRecordBuffer()
        {
            RetrieveFieldData();
        }

        public void PutDataToRecordBuffer()
        {
            PutFieldData();
        }

        private List<string> DataMapperFields
        {
            get
            {
                // Only reached when _mapper is non-null, because both callers check that first.
                if(_dataMapperFields==null)
                    _dataMapperFields = new List<string>(_mapper.GetFields());
                return _dataMapperFields;
            }
        }

        #region IVirtualRecord Members
        public void Clear()
        {
            _record.Clear();
        }

        public void Delete()
        {
            _record.Delete();
        }

        public String Description()
        {
            return _record.Description();
        }

        public IVirtualDictionary Dictionary
        {
            get { return _record.Dictionary; }
        }

        public void DisableRLS(ArrayList listOfFileAndAuthNumbers)
        {
            _record.DisableRLS(listOfFileAndAuthNumbers);
        }

        public void EnableRLS(ArrayList listOfFileAndAuthNumbers)
        {
            _record.EnableRLS(listOfFileAndAuthNumbers);
        }

        public bool FetchCurrent(int keyNum, bool doLock)
        {
            bool success = _record.FetchCurrent(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        /// <summary>
        /// Unlike the other fetches, this does not copy the loaded defaults into Data; call
        /// GetDataFromRecordBuffer afterwards to do so.
        /// </summary>
        public bool FetchDefaults()
        {
            bool success = _record.FetchDefaults();
            return success;
        }

        public bool FetchEQ(int keyNum, bool doLock)
        {
            // The key's fields are copied from Data into the buffer before the lookup, so the
            // object must already hold the key values to search for.
            PutKeyFields(keyNum);
            bool success = _record.FetchEQ(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public bool FetchFirst(int keyNum, bool doLock)
        {
            bool success = _record.FetchFirst(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public bool FetchGE(int keyNum, bool doLock)
        {
            PutKeyFields(keyNum);
            bool success = _record.FetchGE(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public bool FetchGT(int keyNum, bool doLock)
        {
            PutKeyFields(keyNum);
            bool success = _record.FetchGT(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public bool FetchLast(int keyNum, bool doLock)
        {
            bool success = _record.FetchLast(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        /// <summary>
        /// Unlike FetchEQ, FetchGE and FetchGT, no key fields are written before moving.
        /// </summary>
        public bool FetchNext(int keyNum, bool doLock)
        {
            bool success = _record.FetchNext(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public bool FetchPrevious(int keyNum, bool doLock)
        {
            bool success = _record.FetchPrevious(keyNum, doLock);
            if (success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public string FileName()
        {
            return _record.FileName();
        }

        public void FreeLinks()
        {
            _record.FreeLinks();
        }

        public void FreeNotes()
        {
            _record.FreeNotes();
        }

        public object GetField(int fieldNum)
        {
            return _record.GetField(fieldNum);
        }

        public ArrayList GetLinks(bool doLock)
        {
            return _record.GetLinks(doLock);
        }

        public ArrayList GetNotes(bool doLock)
        {
            return _record.GetNotes(doLock);
        }

        public bool HasAttachments()
        {
            return _record.HasAttachments();
        }

        public void Insert()
        {
            // Fields, links and notes are written to the buffer before Insert, so the new record
            // carries Data's values.
            PutFieldData();
            _record.Insert();
        }

        public bool IsCustom()
        {
            return _record.IsCustom();
        }

        public bool LockRecord()
        {
            return _record.LockRecord();
        }

        public int NumRecords
        {
            get { return _record.NumRecords; }
        }

        public void PutField(int fieldNum, Object val)
        {
            _record.PutField(fieldNum, val);
        }

        public void PutLinks(string links)
        {
            _record.PutLinks(links);
        }

        public void PutNotes(string notes)
        {
            _record.PutNotes(notes);
        }

        public int RecordNum
        {
            get { return _record.RecordNum; }
        }

        public bool UnlockAllRecords()
        {
            return _record.UnlockAllRecords();
        }

        public void Update()
        {
            PutFieldData();
            _record.Update();
        }

        public void ClearFilter()
        {
            _record.ClearFilter();
        }

        public void SetFilter(ArrayList filters, bool pushDown)
        {
            _record.SetFilter(filters, pushDown);
        }
        #endregion

        private void RetrieveFieldData()
        {
            if(_mapper != null)
            {
                _mapper.BeginLoadData(_data);
                foreach(string fieldName in this.DataMapperFields)
                {
                    _mapper.SetField(_data, fieldName, _record.GetField(_dict.GetFieldNum(fieldName)));
                }
                // Only mappers that also implement IDataMapperNotesAndAttachments get links and
                // notes copied.
                if (_mapper is IDataMapperNotesAndAttachments)
                {
                    IDataMapperNotesAndAttachments dmna = _mapper as IDataMapperNotesAndAttachments;
                    // Links and notes are read with doLock set to false.
                    dmna.SetLinks(_data, _record.GetLinks(false));
                    // The notes list items are concatenated with no separator, so pieces "ab" and
                    // "cd" reach the mapper as "abcd".
                    dmna.SetNotes(_data, string.Join("", _record.GetNotes(false).ToArray()));
                }
                _mapper.EndLoadData(_data);
            }
        }

        /// <summary>
        /// Builds the key field list afresh on every call, unlike the cached full field list.
        /// </summary>
        private void PutKeyFields(int keyNum)
        {
            if (_mapper != null)
            {
                List<string> fieldList = new List<string>(_mapper.GetKeyFields(keyNum));
                foreach (string fieldName in fieldList)
                {
                    _record.PutField(_dict.GetFieldNum(fieldName), _mapper.GetField(_data, fieldName));
                }
            }
        }

        private void PutFieldData()
        {
            if (_mapper != null)
            {
                foreach (string fieldName in this.DataMapperFields)
                {
                    _record.PutField(_dict.GetFieldNum(fieldName), _mapper.GetField(_data, fieldName));
                }
                if (_mapper is IDataMapperNotesAndAttachments)
                {
                    IDataMapperNotesAndAttachments dmna = _mapper as IDataMapperNotesAndAttachments;
                    _record.PutLinks(dmna.GetLinks(_data));
                    string notes = dmna.GetNotes(_data);
                    // A null notes value from the mapper is written as an empty string.
                    if (notes == null) notes = String.Empty;
                    _record.PutNotes(notes);
                }
            }
        }
    }
}
