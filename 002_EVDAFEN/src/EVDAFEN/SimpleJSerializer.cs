/*
 * Reads or writes fields against one JSON object through the same chain of Serialize calls, chosen
 * by the mode fixed at construction. Each call takes the field by ref, so in write mode its value
 * goes into the target, and in read mode the stored value comes back into the caller's variable.
 * Nested objects get their own serializer from GetChildSerializer, and every Serialize returns
 * this so calls can chain.
 */
using System;
using System.Collections.Generic;
using EVDAFEN.JSON;
using UnityEngine;

namespace EVDAFEN
{
    public class SimpleJSerializer
	{
		public enum SerializationMode 
		{
			SerializeToJSON,
			SerializeFromJSON
		}
	
		protected SerializationMode _mode;
		protected JValue _target;
	
		public SimpleJSerializer(JValue pTarget, SerializationMode pMode)
		{
			if (pTarget == null)
				throw new ArgumentNullException("pTarget");
			if (!pTarget.IsObject)
				throw new ArgumentException("Target is not an object");
			
			_target = pTarget;
			_mode = pMode;
		}
	
		public SerializationMode Mode { get { return _mode; } }
		public JValue Object { get { return _target; } }
	
		/// <summary>
		/// Write mode puts a fresh JValue under the key, replacing any earlier value, and wraps it.
		/// In read mode, when the key holds no object, it wraps a detached new JValue, so reads
		/// through the child never touch the target.
		/// </summary>
		public SimpleJSerializer GetChildSerializer(string pKey)
		{
			if (_mode == SerializationMode.SerializeToJSON)
				_target[pKey] = new JValue();
			else if (!_target[pKey].IsObject)
				return new SimpleJSerializer(new JValue(), _mode);
			return new SimpleJSerializer(_target[pKey], _mode);
		}
	
		public SimpleJSerializer Serialize(string pKey, ref int pValue)
		{
			if (_mode == SerializationMode.SerializeToJSON)
			{
				_target[pKey] = pValue;
			}
			else
			{
				// A missing key leaves pValue as it was, while a present key with no integer value
				// reads as 0.
				if (_target.ContainsKey(pKey))
					pValue = _target[pKey].IntValue ?? 0;				
			}
			return this;
		}
	
		public SimpleJSerializer Serialize(string pKey, ref float pValue)
		{
            if (_mode == SerializationMode.SerializeToJSON)
            {
                _target[pKey] = pValue;
            }
            else
            {
                if (_target.ContainsKey(pKey))
                    pValue = _target[pKey].FloatValue ?? 0f;
            }
			return this;
		}

        public SimpleJSerializer Serialize(string pKey, ref string pValue)
        {
            if (_mode == SerializationMode.SerializeToJSON)
            {
                _target[pKey] = pValue;
            }
            else
            {
                if (_target.ContainsKey(pKey))
                    pValue = _target[pKey].StringValue;
            }
            return this;
        }

        public SimpleJSerializer Serialize(string pKey, ref DateTime pValue)
        {
            if (_mode == SerializationMode.SerializeToJSON)
            {
                // Stored as whole Unix seconds, matching the integer read below.
                _target[pKey] = (int) pValue.ToUnixTime();
            }
            else
            {
                if (_target.ContainsKey(pKey))
                    pValue = DateTimeExtensions.FromJsonUnixTime(_target[pKey].IntValue ?? 0);
            }
            return this;
        }

        public SimpleJSerializer Serialize(string pKey, ref TimeSpan pValue)
        {
            if (_mode == SerializationMode.SerializeToJSON)
            {
                _target[pKey] = pValue.TotalSeconds;
            }
            else
            {
				// Unlike the other readers this uses .Value, so a present key without a float
				// value throws InvalidOperationException; seconds such as 90.5 are stored and read
				// back as a plain number.
				if (_target.ContainsKey(pKey))
                    pValue = TimeSpan.FromSeconds(_target[pKey].FloatValue.Value);
            }
            return this;
        }

        public SimpleJSerializer Serialize(string pKey, ref bool pValue)
        {
            if (_mode == SerializationMode.SerializeToJSON)
            {
                _target[pKey] = pValue;
            }
            else
            {
                if (_target.ContainsKey(pKey))
                    pValue = _target[pKey].BoolValue ?? false;
            }
            return this;
        }

		/// <summary>
		/// Keys and values are both stored as strings and converted back with Convert.ChangeType,
		/// so Dictionary&lt;int, float&gt; {3: 1.5} is written as {"3": "1.5"} and read back as 3
		/// to 1.5.
		/// </summary>
		public SimpleJSerializer Serialize<T, S>(string pKey, ref Dictionary<T, S> pValue)
		{
			if (_mode == SerializationMode.SerializeToJSON)
			{
				JValue obj = new JValue();

				foreach (var pair in pValue)
					obj.Add(pair.Key.ToString(), pair.Value.ToString());

				_target[pKey] = obj;	
			}
			else
			{
				// The dictionary is always replaced, so a key that holds no object yields an empty
				// one. Keys that convert to the same value, such as 01 and 1 for int, make Add
				// throw.
				pValue = new Dictionary<T, S>();
				if (_target[pKey].IsObject)
				{
					foreach (var pair in _target[pKey].Fields)
						pValue.Add((T)Convert.ChangeType(pair.Key, typeof(T)), (S)Convert.ChangeType(pair.Value.StringValue, typeof(S)));
				}
			}
			return this;
		}

		public SimpleJSerializer Serialize<T>(string pKey, ref List<T> pValue)
		{
			if (_mode == SerializationMode.SerializeToJSON)
			{
				JValue obj = JValue.CreateArray();

				for (int i = 0; i < pValue.Count; i++)
					obj.Add(new JValue(pValue[i]));

				_target[pKey] = obj;	
			}
			else
			{
				// As with dictionaries, the list is always replaced and only fills when the key
				// holds an array.
				pValue = new List<T>();
				if (_target[pKey].IsArray)
				{
					foreach (var val in _target[pKey])
						pValue.Add((T)Convert.ChangeType(val.StringValue, typeof(T)));
				}
			}
			return this;
		}
	}
}
