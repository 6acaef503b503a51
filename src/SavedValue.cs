/*
 * Wraps PlayerPrefs keys as typed values that load on first read and are written back at once when
 * they change. Int, Float and String each keep a cached copy, a default that is used when the key
 * is absent, and a loaded flag. Bool stores 0 or 1 through an Int under the same key. Each setter
 * compares with the current value first, which triggers the load, so assigning an unchanged value
 * writes nothing, and every real change calls PlayerPrefs.Save at once.
 */
using UnityEngine;
using System;

public class SavedValue
{
	public class Int
	{
		int _value;
		int defaultValue;
		string saveName;
		/// <summary>
		/// Stays false until Load runs, so the first read fetches the stored value rather than the
		/// default.
		/// </summary>
		bool loaded = false;
		
		public Int(string saveKey, int defaultValue)
		{
			saveName = saveKey;
			this._value = defaultValue;
			this.defaultValue = defaultValue;
		}
		
		public int value
		{
			get
			{
				if (!loaded)
					Load();
				
				return _value;
			}
			set
			{
				// Reading this.value here loads first, so the comparison is against the stored
				// value, not the constructor default.
				if (this.value != value)
				{
					_value = value;
					Save();
				}
			}
		}
		
		public static implicit operator int(Int ddata) { return ddata.value; }
		
		/// <summary>
		/// Public so callers can re-read the key; this overwrites the cached value.
		/// </summary>
		public void Load()
		{
			this._value = PlayerPrefs.GetInt(saveName, defaultValue);
			this.loaded = true;
		}
		
		void Save()
		{
			PlayerPrefs.SetInt(saveName, value);
			PlayerPrefs.Save();
		}
		
		public override string ToString()
		{
			return value.ToString();
		}
	}
	
	public class Bool
	{
		Int intValue;
		
		public Bool(string saveKey, bool defaultValue)
		{
			intValue = new Int(saveKey, defaultValue ? 1 : 0);
		}
		
		public bool value
		{
			get
			{
				// Any stored integer other than 1 reads as false.
				return intValue.value == 1;
			}
			set
			{
				intValue.value = value ? 1 : 0;
			}
		}
		
		public static implicit operator bool(Bool ddata) { return ddata.value; }
		
		public override string ToString()
		{
			return value.ToString();
		}

		public void Load()
		{
			intValue.Load();
		}
	}
	
	public class Float
	{
		float _value;
		float defaultValue;
		string saveName;
		bool loaded = false;
		
		public Float(string saveKey, float defaultValue)
		{
			saveName = saveKey;
			this._value = defaultValue;
			this.defaultValue = defaultValue;
		}
		
		public float value
		{
			get
			{
				if (!loaded)
					Load();
				
				return _value;
			}
			set
			{
				if (this.value != value)
				{
					_value = value;
					Save();
				}
			}
		}
		
		public static implicit operator float(Float ddata) { return ddata.value; }
		
		public void Load()
		{
			this._value = PlayerPrefs.GetFloat(saveName, defaultValue);
			this.loaded = true;
		}
		
		void Save()
		{
			PlayerPrefs.SetFloat(saveName, value);
			PlayerPrefs.Save();
		}
		
		public override string ToString()
		{
			return value.ToString();
		}
	}

	public class String
	{
		string _value;
		string defaultValue;
		string saveName;
		bool loaded = false;
		
		public String(string saveKey, string defaultValue)
		{
			saveName = saveKey;
			this._value = defaultValue;
			this.defaultValue = defaultValue;
		}
		
		public string value
		{
			get
			{
				if (!loaded)
					Load();
				
				return _value;
			}
			set
			{
				// String inequality compares contents, so equal text causes no write.
				if (this.value != value)
				{
					_value = value;
					Save();
				}
			}
		}
		
		public static implicit operator string(String ddata) { return ddata.value; }
		
		public void Load()
		{
			this._value = PlayerPrefs.GetString(saveName, defaultValue);
			this.loaded = true;
		}
		
		void Save()
		{
			PlayerPrefs.SetString(saveName, value);
			PlayerPrefs.Save();
		}
		
		public override string ToString()
		{
			return value;
		}
	}
}
