// Stands in for the native host's DataAdaptor.CSharpUIData: the key/value payload of a message.
// It crosses Middle.dll as a pointer; here the pointer is a GCHandle to the values, so a payload
// handed out by GetUiData() and wrapped again by CSharpUIData(void*) holds the same values.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DataAdaptor
{
    public unsafe class CSharpUIData
    {
        private readonly Dictionary<string, object> m_values;
        private GCHandle m_handle;
        private readonly void* m_pData;

        public CSharpUIData()
        {
            m_values = new Dictionary<string, object>();
        }

        /// <summary>
        /// Wraps a payload received as a pointer; a null pointer gives an empty payload.
        /// </summary>
        public CSharpUIData(void* pData)
        {
            m_pData = pData;
            m_values = pData == null ? new Dictionary<string, object>()
                : (Dictionary<string, object>)GCHandle.FromIntPtr((IntPtr)pData).Target;
        }

        ~CSharpUIData()
        {
            if (m_handle.IsAllocated)
            {
                m_handle.Free();
            }
        }

        public void SetData(string sKey, string sValue)
        {
            m_values[sKey] = sValue;
        }

        public void SetData(string sKey, long nValue)
        {
            m_values[sKey] = nValue;
        }

        public void SetData(string sKey, SortedSet<string> setValue)
        {
            m_values[sKey] = setValue;
        }

        /// <summary>
        /// Nests another payload under the key without copying it.
        /// </summary>
        public void SetDataShared(string sKey, ref CSharpUIData pData)
        {
            m_values[sKey] = pData;
        }

        /// <summary>
        /// The value under the key as text, or sDefault when the key is not set.
        /// </summary>
        public string GetData(string sKey, string sDefault)
        {
            object value;
            return m_values.TryGetValue(sKey, out value) ? System.Convert.ToString(value) : sDefault;
        }

        /// <summary>
        /// The pointer that stands for this payload on the native side; it stays valid while this
        /// object lives.
        /// </summary>
        public void* GetUiData()
        {
            if (m_pData != null)
            {
                return m_pData;
            }
            if (!m_handle.IsAllocated)
            {
                m_handle = GCHandle.Alloc(m_values);
            }
            return (void*)GCHandle.ToIntPtr(m_handle);
        }
    }
}
