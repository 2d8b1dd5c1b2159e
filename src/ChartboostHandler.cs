/*
 * Ad provider that fills its screen-to-tag maps from a JSON config and shows an interstitial for a
 * screen through ChartboostAds, logging the outcome. Awake creates the maps, so it must run before
 * FromJSON is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class ChartboostHandler : BaseAdProvider {
	//--------------------------------------------------------------------------------

	public ChartboostHandler() { }

	//--------------------------------------------------------------------------------

	private void Awake() {
		m_screenShowTags = new Dictionary<string, string>();
		m_screenHideTags = new Dictionary<string, string>();
	}

	private void OnEnable() {
	}

	private void OnDisable() {

	}

	//--------------------------------------------------------------------------------

	public void Update() {
	}

	//--------------------------------------------------------------------------------

	public override void ShowAd(string name) {
		// Uses the screen's show tag, else its hide tag, and passes a null tag when the screen has
		// neither.
		ChartboostAds.ShowInterstitial(TagFor(name), OnShowInterstitial, OnFailToLoadInterstitial);
	}

	public void FromJSON( JSONObject json ) {
		m_enabled = json.GetBoolean("enabled");
		// The number is truncated by the cast, so 37.9 becomes 37.
		m_probability = (int)json.GetNumber("probability");

		JSONObject screens = json.GetObject("screens");
		foreach ( var screen in screens ) {
			string screenName = screen.Key;

			JSONArray events = screen.Value.Array;
			foreach ( var evt in events ) {
				JSONObject eventObj = evt.Obj;

				string evtType = eventObj.GetString("event");
				string evtName = eventObj.GetString("tag");

				// Events other than show and hide are ignored; a second show or hide entry for the
				// same screen throws from Dictionary.Add.
				switch ( evtType ) {
					case "show": 
						m_screenShowTags.Add(screenName, evtName);
						break;
					case "hide": 
						m_screenHideTags.Add(screenName, evtName);
						break;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------

	private void OnFailToLoadInterstitial( string message ) {
		Debug.Log("Chartboost failed to load interstitial " + message);
	}

	private void OnShowInterstitial( string message ) {
		Debug.Log("Chartboost showed interstitial " + message);
	}
}
