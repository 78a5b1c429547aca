/*
 * Extension methods convert loosely typed values by parsing their ToString text. Null or empty
 * text yields the default value.
 */
using System;
using UnityEngine;

namespace DOF2
{
	public static class Extensions
	{
	
	
		public static T ToEnum<T> (this int num)
		{
			return (T)Enum.ToObject (typeof(T), num);
		}
		
		/// <summary>
		/// Goes through ToInt, so "2" or 2.9 becomes 2 before Enum.ToObject, which does not check
		/// that the value is a defined member.
		/// </summary>
		public static T ToEnum<T> (this object obj)
		{
			return ToEnum<T> (ToInt (obj));
		}
	
	
		public static bool ToBool (this object obj)
		{
			return ToBool (obj, false);
		}
	
		public static bool ToBool (this object obj, bool defaultValue)
		{
			return obj != null && !obj.ToString ().Equals (string.Empty) ? bool.Parse (obj.ToString ()) : defaultValue;
		}
		
		
		public static short ToShort (this object obj)
		{
			return ToShort (obj, 0);
		}
	
	
		public static short ToShort (this object obj, short defaultValue)
		{
			return obj != null && !obj.ToString ().Equals (string.Empty) ? short.Parse (obj.ToString ()) : defaultValue;
		}
		
		public static int ToInt (this object obj)
		{
			return ToInt (obj, 0);
		}

		public static int ToInt (this object obj, int defaultValue)
		{
			try {
				// Text like "3.7" fails int.Parse, is logged and retried as a float, then
				// truncated, so 3.7 becomes 3. Unparsable text ends as 0 through ToFloat's own
				// catch, ignoring defaultValue. OverflowException is not caught.
				return obj != null && !obj.ToString ().Equals (string.Empty) ? int.Parse (obj.ToString ()) : defaultValue;
			} catch (FormatException) {
				try {
					Debug.Log ("FormatException: " + obj);
					return (int)ToFloat (obj, 0f);
				} catch (FormatException) {
					return 0;
				}
			}
		}
		
		
		public static float ToFloat (this object obj)
		{
			return ToFloat (obj, 0f);
		}

		public static float ToFloat (this object obj, float defaultValue)
		{
			try {
				return obj != null && !obj.ToString ().Equals (string.Empty) ? float.Parse (obj.ToString ()) : defaultValue;
			} catch (FormatException) {
				return defaultValue;
			}
		}
		
		
		public static double ToDouble (this object obj)
		{
			return ToDouble (obj, 0f);
		}

		public static double ToDouble (this object obj, float defaultValue)
		{
			return obj != null && !obj.ToString ().Equals (string.Empty) ? double.Parse (obj.ToString ()) : defaultValue;
		}
		
		
		public static ulong ToULong (this object obj)
		{
			return ToULong (obj, 0);
		}

		public static ulong ToULong (this object obj, ulong defaultValue)
		{
			try {
				return obj != null && !obj.ToString ().Equals (string.Empty) ? ulong.Parse (obj.ToString ()) : defaultValue;
			} catch (FormatException) {
				return defaultValue;
			}
		}
		
	}
}
