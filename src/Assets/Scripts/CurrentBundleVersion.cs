/*
 * Exposes a static read-only bundle version string.
 */
using UnityEngine;
using Newtonsoft.Json;



public static class CurrentBundleVersion {
	public readonly static string version 	= "1.01";
}
