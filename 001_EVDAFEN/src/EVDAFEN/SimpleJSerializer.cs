/*
 * Maps fields to and from a JSON object using one set of calls. Each Serialize overload takes a
 * field by ref and, depending on the mode fixed at construction, either writes it under a key into
 * the target or overwrites it from that key. Because the same call sequence works in both
 * directions, a type can list its fields once to get both saving and loading. Every call returns
 * the serializer, so calls can be chained, and nested objects go through GetChildSerializer with
 * the same mode.
 */
using System.Collections.Generic;
using EVDAFEN.JSON;
using System;

namespace EVDAFEN {
	public class SimpleJSerializer {
		
		public enum SerializationMode {
			SerializeToJSON,
			SerializeFromJSON
		}

		protected SerializationMode _mode;
		protected JValue _target;

		public SimpleJSerializer(JValue pTarget, SerializationMode pMode) {

			// The target must already be an object, because every Serialize call indexes it by
			// key.
			if (pTarget == null) { throw new ArgumentNullException("pTarget"); }
			if (!pTarget.IsObject) { throw new ArgumentException("Target is not an object"); }
			
			_target = pTarget;
			_mode = pMode;
		}
		
		public SerializationMode Mode { get { return _mode; } }
		public JValue Object { get { return _target; }}
		
		public SimpleJSerializer GetChildSerializer(string pKey) {
			if (_mode == SerializationMode.SerializeToJSON) {
				// When writing, whatever was under the key is replaced by a new empty object,
				// which the child then fills.
				_target[pKey] = JValue.EmptyObject;
			} else if (!_target[pKey].IsObject) {
				// When reading, a missing or non-object entry gives a child over a detached empty
				// object, so scalar reads through it leave fields unchanged.
				return new SimpleJSerializer(JValue.EmptyObject, _mode);
			}
			return new SimpleJSerializer(_target[pKey], _mode);
		}
		
		// Serialization functions
		public SimpleJSerializer Serialize(string pKey, ref int pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				_target[pKey] = pValue;
			} else {
				// An absent key leaves the field as it was. A present key of another kind still
				// converts through the cast; for example, a String gives 0.
				if (_target.ContainsKey(pKey)) { pValue = _target[pKey]; }
			}
			return this;
		}
		
		public SimpleJSerializer Serialize(string pKey, ref float pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				_target[pKey] = pValue;
			} else {
				if (_target.ContainsKey(pKey)) { pValue = _target[pKey]; }
			}
			return this;
		}
		
		public SimpleJSerializer Serialize(string pKey, ref string pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				_target[pKey] = pValue;
			} else {
				if (_target.ContainsKey(pKey)) { pValue = _target[pKey]; }
			}
			return this;
		}
		
		public SimpleJSerializer Serialize(string pKey, ref DateTime pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				_target[pKey] = (double)DateTimeExtensions.ToUnixTime(pValue);
			} else {
				if (_target.ContainsKey(pKey)) { pValue = DateTimeExtensions.FromJsonUnixTime(_target[pKey]); }
			}
			return this;
		}
		
		public SimpleJSerializer Serialize(string pKey, ref TimeSpan pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				// Stored as total seconds in a double, so fractional seconds survive the round
				// trip.
				_target[pKey] = pValue.TotalSeconds;
			} else {
				if (_target.ContainsKey(pKey)) { pValue = TimeSpan.FromSeconds((double)_target[pKey]); }
			}
			return this;
		}
		
		public SimpleJSerializer Serialize(string pKey, ref bool pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				_target[pKey] = pValue;
			} else {
				if (_target.ContainsKey(pKey)) { pValue = _target[pKey]; }
			}
			return this;
		}
		
		/// <summary>
		/// Keys and values are written as their ToString text and read back through the string cast
		/// and Convert.ChangeType, so T and S must be types ChangeType can build from a string.
		/// Reading always replaces the dictionary, leaving it empty when the key is missing or not
		/// an object.
		/// </summary>
		public SimpleJSerializer Serialize<T, S>(string pKey, ref Dictionary<T, S> pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				JValue jo = JValue.EmptyObject;
		
				foreach(KeyValuePair<T, S> kvp in pValue) {			
					jo.Add(kvp.Key.ToString(), kvp.Value.ToString());
				}
		
				_target[pKey] = jo;
			} else {
				pValue = new Dictionary<T, S>();
				if (_target[pKey].IsObject) {
					foreach (KeyValuePair<string, JValue> kvp in _target[pKey].KeyValuePairs) {
						pValue.Add( (T)Convert.ChangeType(kvp.Key, typeof(T)), (S)Convert.ChangeType((string)kvp.Value, typeof(S)));
					}
				}
			}
			return this;
		}
		
		public SimpleJSerializer Serialize<T>(string pKey, ref List<T> pValue) {
			if (_mode == SerializationMode.SerializeToJSON) {
				JValue ja = JValue.EmptyArray;
		
				for(int i = 0; i < pValue.Count; i++) {			
					// Elements go through the object constructor, so at runtime only int, float,
					// double, bool or string work and other types throw ArgumentException.
					ja.Add(new JValue(pValue[i]));
				}
		
				_target[pKey] = ja;
			} else {
				pValue = new List<T>();
				if (_target[pKey].IsArray) {
					foreach (JValue value in _target[pKey]) {
						// The element is read back as text and then converted. For example, a
						// stored 1.5 becomes "1.5", and ChangeType parses it into T.
						pValue.Add((T)Convert.ChangeType((string)value, typeof(T)));
					}
				}
			}
			return this;
		}
		
	}
}
