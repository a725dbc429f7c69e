/*
 * Reads a Resources TextAsset's raw bytes, returning null when it's missing.
 */
using UnityEngine;

public class CBytes
{
	public static byte[] Load(string fname)
	{
 		TextAsset wTA = (TextAsset)Resources.Load(fname,typeof(TextAsset));
		if(wTA==null) return null;
		return wTA.bytes;
	}
}
