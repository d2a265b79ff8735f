/*
 * Keeps one music player across scenes and crossfades tracks by the share of humanity discovered.
 * Without an Inky in the scene it plays the first track.
 */
using UnityEngine;
using System.Collections.Generic;

public class Music : MonoBehaviour {
    public List<MusicTrack> tracks;
    private float changeThreshold;

    private float humanPercent;
    private Inky ink;
    public static Music singleton;

    void Awake() {
        // A later copy, for example from reloading the starting scene, destroys itself so only one
        // player stays.
        if (singleton) {
            DestroyImmediate(this.gameObject);
        } else {
            DontDestroyOnLoad(this.gameObject);
            singleton = this;
        }

    }

    public void OnLevelWasLoaded() {
        ink = FindObjectOfType(typeof(Inky)) as Inky;
        if (ink) {
            // One band per track. For example, 4 tracks give 0.25, so
            // each quarter of discovered humanity selects the next track.
            changeThreshold = 1f / tracks.Count;
        } else {
            FadeInTrack( 0);
        }
    }

    void Update() {
        if (ink) {
            // For 2 of 4 found, 0.5 is first below 0.75, so track 2 plays.
            humanPercent = (float)ink.humanityDiscovered / ink.maxHuman;
            for (int i = 0; i < tracks.Count; i++) {
                if (humanPercent < (i + 1) * changeThreshold) {
                    FadeInTrack(i);
                    break;
                }
            }
        } else {
            FadeInTrack(0);
        }
    }

    void FadeInTrack(int trackIndex) {
        // Every track is told to fade out, then the chosen one is set back to fade in.
        foreach (var track in tracks) {
            track.FadeOut();
        }
        tracks[trackIndex].FadeIn();
    }
}
