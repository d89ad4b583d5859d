using UnityEngine;
using Newtonsoft.Json;
using ES2Types;



public static class CurrentBundleVersion {
	public readonly static string version 	= "1.01";
}
