/*
 * Keeps named values in a string-keyed map of sUnitValue slots. Setters create a slot on first use
 * and overwrite one field; getters fall back to 0 or string.Empty for absent keys. sGameProperty
 * and sNewMessageFlag reuse this store unchanged.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Each typed field is separate, so one key can carry an int and a string at the same time.
/// </summary>
public class sUnitValue
{
	public UvalueType ValueType;
	public int ValueInt;
	public float ValueFloat;
	public bool ValueBool;
	public string ValueString;
	public int millTime = 0 ;
}
public class sKVData {

	public Dictionary<string, sUnitValue> valueMap = new Dictionary<string, sUnitValue>();

    public sKVData()
    {
        valueMap.Clear();
    }

    public virtual void OnUpdateIntValue (string _key,int _oldvalue,int _newvalue)
	{
	}
    public virtual void OnUpdateStringValue(string _key , string _oldvalue, string _newvalue)
    {
    }
    public void SetIntValue(string _key, int _value)
	{
		sUnitValue _uintV = null;
		if (!valueMap.ContainsKey (_key)) {
			_uintV = new sUnitValue ();
			valueMap.Add (_key, _uintV);
		} else {
			_uintV = valueMap [_key];
		}
        _uintV.ValueInt = _value;
	}
    public int GetIntValue(string _key)
	{
		sUnitValue _uintV = null;
		if (valueMap.ContainsKey (_key)) {
			_uintV = valueMap [_key];
            return _uintV.ValueInt;
		}
		return 0;
	}
    public void SetStringValue(string _key, string _value)
    {
        sUnitValue _uintV = null;
        if (!valueMap.ContainsKey(_key))
        {
            _uintV = new sUnitValue();
            valueMap.Add(_key, _uintV);
        }
        else
        {
            _uintV = valueMap[_key];
        }
        _uintV.ValueString = _value;
    }
    /// <summary>
    /// Only an absent key yields string.Empty; a key created by SetIntValue alone returns null,
    /// since its ValueString was never set.
    /// </summary>
    public string GetStringValue(string _key)
    {
        if (!valueMap.ContainsKey(_key))
        {
            return string.Empty;
        }
        return valueMap[_key].ValueString;
    }
    /// <summary>
    /// valueMap is set to null, so any later get or set on this instance throws
    /// NullReferenceException.
    /// </summary>
    public void Clear()
    {
        valueMap.Clear();
        valueMap = null;
    }
}
public class sGameProperty : sKVData
{
    public sGameProperty()
    {

    }
}
public class sNewMessageFlag : sKVData
{
    public sNewMessageFlag()
    {

    }
}
