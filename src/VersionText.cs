/*
 * Writes 'Version:' followed by GlobalClass.AppVersion into this object's Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GetComponent<Text>().text = "Version:" + GlobalClass.AppVersion;
	}
}
