/*
 * Converts a Vector3 to and from the saved text form x:y;z, using the invariant culture so
 * decimals are written and read with a dot.
 */
using System;
using UnityEngine;
using System.Globalization;

public class ConvertType {

	/// <summary>
	/// X is parsed at the colon and Y and Z at the semicolon, e.g. "1.5:2;-3" gives (1.5, 2, -3); a
	/// string with no semicolon returns Vector3.zero.
	/// </summary>
	public static Vector3 SavedStringToVector3(string theString)
	{
		float X = 0, Y = 0;
		int MyPos = 0;
		
		for (int i = 0; i < theString.Length; i++)
		{
			if (theString[i] == ':')
			{
				MyPos = i;
				X = float.Parse(theString.Substring(0, MyPos), CultureInfo.InvariantCulture.NumberFormat);
			}
			else if (theString[i] == ';')
			{
				Y = float.Parse(theString.Substring(MyPos+1, i - MyPos - 1), CultureInfo.InvariantCulture.NumberFormat);
				float Z = float.Parse(theString.Substring(i+1), CultureInfo.InvariantCulture.NumberFormat);
				return new Vector3(X, Y, Z);
			}
		}
        
		return Vector3.zero;
	}
	
	public static String Vector3ToSavedString(Vector3 theVector)
	{
		return theVector.x.ToString(CultureInfo.InvariantCulture) + ":" + theVector.y.ToString(CultureInfo.InvariantCulture) + ";" + theVector.z.ToString(CultureInfo.InvariantCulture);
	}
}
