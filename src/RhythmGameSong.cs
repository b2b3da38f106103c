/*
 * Stores a rhythm-game song: its clip, tempo, timing values and a list of beats, each placed by
 * measure, quarter and eighth with a pose input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RhythmSong_XXXXXXX", menuName = "Music/Rhythm Song")]
public class RhythmGameSong : ScriptableObject
{
    [Serializable]
    public class Beat
    {
        public double time;
        public InputType input;

        public int measure = 0;
        public int quarter = 0;
        public int eighth = 0;
        public bool LaunchFreestyle = false;

        /// <summary>
        /// Sets only the position in the bar and the input; time and LaunchFreestyle keep their
        /// defaults.
        /// </summary>
        public Beat(int measure, int quarter, int eighth, InputType input)
        {
            this.input = input;
            this.measure = measure;
            this.quarter = quarter;
            this.eighth = eighth;
        }

    }

    public enum InputType
    {
        NONE,
        POSE_1,
        POSE_2,
        POSE_3,
        POSE_4,
    }

    public AudioClip clip;
    public int BPM;
    public float length;
    public int BeatsCount;

    public double quarterTime;
    public double measureTime;
    public double eighthTime;

    public int MeasuresCount = 1;
    public List<Beat> beats = new List<Beat>();
}
