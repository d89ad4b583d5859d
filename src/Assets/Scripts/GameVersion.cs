/*
 * On Awake, writes "Ver. " plus the bundle version into the text field, leaving the field as it is
 * when the version is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameVersion : MonoBehaviour {
    [SerializeField]
    Text versionField;

	
	void Awake () {
        string version = CurrentBundleVersion.version;
        if (version != null) {
            versionField.text = "Ver. " + version;
        }
	}
}
