/*
 * Keeps parameter values by name and named lists of subscriptions in one singleton, guarded by the
 * instance lock. Each list entry pairs a parameter name with a delegate, and the entry's position
 * in its list is the index handed to that delegate. SetParameterValue stores a value and then
 * calls ResendParameterValue. That method gathers the deliveries under the lock and calls the
 * delegates after releasing it.
 */
using System.Collections.Generic;
using System.Linq;
using NetRpcLib;

namespace NetParamLibCS
{
    public enum ParameterType
    {
        Integer,
        Real,
        String,
        Boolean,
        Enum
    }

    /// <summary>
    /// Receives a parameter's value bytes (DataSerialization.DefaultEncoding) and its index in
    /// the parameter list.
    /// </summary>
    public delegate void ByteArrayIndexDelegate(byte[] aData, int aIndex);

    /// <summary>
    /// The parameters of the "client" host: its parameter lists and values. A value set or
    /// resent is handed to the delegate of every list entry of that parameter.
    /// </summary>
    public class ParameterManager
    {
        private static readonly ParameterManager sThis = new ParameterManager();

        /// <summary>
        /// Values are keyed by name alone. The type given when an entry is first made is the one
        /// kept, because GetOrAdd ignores the type for existing names.
        /// </summary>
        private readonly Dictionary<string, VariantData> mValues = new Dictionary<string, VariantData>();
        private readonly Dictionary<string, List<KeyValuePair<string, ByteArrayIndexDelegate>>> mLists =
            new Dictionary<string, List<KeyValuePair<string, ByteArrayIndexDelegate>>>();

        public static ParameterManager sGet()
        {
            return sThis;
        }

        /// <summary>
        /// This drops every value and every list with its delegates, so subscriptions must be added
        /// again afterwards.
        /// </summary>
        public void initializeParameters()
        {
            lock (this)
            {
                mValues.Clear();
                mLists.Clear();
            }
        }

        /// <summary>
        /// 0 when the list is made, 1 when it already exists.
        /// </summary>
        public int AddComponentParameterList(string aParameterListName)
        {
            lock (this)
            {
                // A duplicate name leaves the existing list and its entries untouched.
                if (mLists.ContainsKey(aParameterListName))
                    return 1;
                mLists.Add(aParameterListName, new List<KeyValuePair<string, ByteArrayIndexDelegate>>());
                return 0;
            }
        }

        /// <summary>
        /// Adds the parameter to the list; gives the list's parameters, or null for an unknown list.
        /// </summary>
        public VariantData[] AddParameterListParameter(string aParameterListName, string aParameterName,
            ParameterType aParameterType, ByteArrayIndexDelegate aByteArrayIndexDelegate)
        {
            lock (this)
            {
                List<KeyValuePair<string, ByteArrayIndexDelegate>> list;
                if (!mLists.TryGetValue(aParameterListName, out list))
                    return null;
                // The value entry is created here if it is missing, so the returned array never
                // lacks a name, but its mValue stays null until a value is set.
                GetOrAdd(aParameterName, aParameterType);
                // Nothing rejects duplicates. Adding the same parameter twice gives two entries,
                // and each set of the value then makes two deliveries with different indexes.
                list.Add(new KeyValuePair<string, ByteArrayIndexDelegate>(aParameterName, aByteArrayIndexDelegate));
                // The array follows list order, so position i matches the index passed to entry
                // i's delegate. For example, adding "HR" and then "SpO2" to an empty list gives
                // SpO2 index 1.
                return list.Select(entry => mValues[entry.Key]).ToArray();
            }
        }

        public string GetParameterValue(string aParameterName, ParameterType aParameterType)
        {
            lock (this)
            {
                VariantData data;
                // Returns null for an unknown name and for a name that has no value set yet.
                return mValues.TryGetValue(aParameterName, out data) ? data.mValue : null;
            }
        }

        public int SetParameterValue(string aParameterName, ParameterType aParameterType, string aParameterValue)
        {
            lock (this)
                GetOrAdd(aParameterName, aParameterType).mValue = aParameterValue;
            ResendParameterValue(aParameterName, aParameterType);
            return 0;
        }

        public void ResendParameterValue(string aParameterName, ParameterType aParameterType)
        {
            var deliveries = new List<KeyValuePair<int, ByteArrayIndexDelegate>>();
            byte[] value;
            lock (this)
            {
                VariantData data;
                // Nothing is delivered for an unknown parameter or one without a value.
                if (!mValues.TryGetValue(aParameterName, out data) || data.mValue == null)
                    return;
                // The bytes are made once and the same array goes to every delivery.
                value = data.GetValueBytes();
                foreach (List<KeyValuePair<string, ByteArrayIndexDelegate>> list in mLists.Values)
                    for (int i = 0; i < list.Count; i++)
                        if (list[i].Key == aParameterName && list[i].Value != null)
                            deliveries.Add(new KeyValuePair<int, ByteArrayIndexDelegate>(i, list[i].Value));
            }
            // The delegates run outside the lock, so other threads are not blocked while they run.
            foreach (KeyValuePair<int, ByteArrayIndexDelegate> delivery in deliveries)
                delivery.Value(value, delivery.Key);
        }

        private VariantData GetOrAdd(string aParameterName, ParameterType aParameterType)
        {
            VariantData data;
            if (!mValues.TryGetValue(aParameterName, out data))
                mValues.Add(aParameterName, data = new VariantData { mHostName = "client", mParameterName = aParameterName, mParameterType = (int)aParameterType });
            return data;
        }
    }
}
