/*
 * Binds a typed object to one header of a data folder file, so the object can be loaded from and
 * saved to the header's fields. The constructor builds a dictionary and a header for the given
 * file and header number, and most members pass straight through to that header. A mapper copies
 * values by field name between the header buffer and Data. Data is refreshed only after a fetch
 * succeeds, and Update copies Data into the buffer before saving. With a null mapper no copying
 * happens and the class is a plain pass-through.
 */
using System.Collections;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
    public class GenericHeader<T> : IVirtualHeader
    {
        private T _data; /* the object this header is helping to store */
        private IVirtualHeader _header; /* underlying, non-generic record object */
        private IVirtualDataFolder _vdf;
        private XioDictionary _dict;
        private IDataMapper _mapper;

        /// <summary>
        /// Data is not assigned here, so it holds T's default until the caller sets it; assign it
        /// before any fetch or Update.
        /// </summary>
        public GenericHeader(int fileNum, IVirtualDataFolder df, int headerNum, IDataMapper mapper)
        {
            _vdf = df;
            _dict = new XioDictionary(_vdf, fileNum);
            _header = new XioHeader(_vdf, fileNum, headerNum, _dict);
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

        public void GetDataFromHeaderBuffer()
        {
            RetrieveFieldData();
        }

        public void PutDataToHeaderBuffer()
        {
            PutFieldData();
        }

        #region IVirtualHeader Members
        public IVirtualDictionary Dictionary
        {
            get { return _header.Dictionary; }
        }

        public bool FetchCurrent(bool doLock)
        {
            bool success = _header.FetchCurrent(doLock);
            if(success)
            {
                RetrieveFieldData();
            }
            return success;
        }

        public object GetField(int fieldNum)
        {
            return _header.GetField(fieldNum);
        }

        public int HeaderNum
        {
            get { return _header.HeaderNum; }
        }

        public void PutField(int fieldNum, object val)
        {
            _header.PutField(fieldNum, val);
        }

        public void ReleaseCurrent()
        {
             _header.ReleaseCurrent();
        }

        public void Update()
        {
            // The buffer is filled from Data first so the saved header carries the object's
            // current values rather than stale buffer contents.
            PutFieldData();
            _header.Update();
        }

        #endregion

        #region IVirtualBaseRecord Members

        public void ClearFilter()
        {
            _header.ClearFilter();
        }

        public void SetFilter(ArrayList filters, bool pushDown)
        {
            _header.SetFilter(filters, pushDown);
        }

        #endregion

        private void RetrieveFieldData()
        {
            if (_mapper != null)
            {
                // BeginLoadData and EndLoadData bracket every SetField call of one load, and each
                // field name is resolved to a number through this file's dictionary.
                _mapper.BeginLoadData(_data);
                List<string> fieldList = new List<string>(_mapper.GetFields());
                foreach (string fieldName in fieldList)
                {
                    _mapper.SetField(_data, fieldName, _header.GetField(_dict.GetFieldNum(fieldName)));
                }
                _mapper.EndLoadData(_data);
            }
        }

        private void PutFieldData()
        {
            if (_mapper != null)
            {
                List<string> fieldList = new List<string>(_mapper.GetFields());
                foreach (string fieldName in fieldList)
                {
                    _header.PutField(_dict.GetFieldNum(fieldName), _mapper.GetField(_data, fieldName));
                }
            }
        }

    }
}
