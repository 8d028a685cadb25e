// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): ObscuredPrefs over the PlayerPrefs
// store (no encryption), ObscuredBool and ObscuredDouble with their conversions, and the speed-hack
// detector, which compares the game clock with the device clock.
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

        public static double GetDouble(string key, double defaultValue)
        {
            double v;
            return double.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetDouble(string key, double value) { PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
    }

    public struct ObscuredBool
    {
        /// <summary>
        /// This stub holds the plain value, whereas the toolkit's ObscuredBool keeps it encrypted
        /// in memory.
        /// </summary>
        readonly bool value;
        ObscuredBool(bool value) { this.value = value; }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }
        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredDouble
    {
        /// <summary>
        /// This stub holds the plain value, whereas the toolkit's ObscuredDouble keeps it encrypted
        /// in memory.
        /// </summary>
        readonly double value;
        ObscuredDouble(double value) { this.value = value; }
        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
        public static implicit operator double(ObscuredDouble value) { return value.value; }
        public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    public static class SpeedHackDetector
    {
        /// <summary>How far the game clock may run ahead of the device clock over a check interval.</summary>
        const float Threshold = 1.2f, Interval = 1f;

        static UnityAction detected;
        static float gameStart, deviceStart;

        internal static void Reset() { detected = null; }

        public static void StartDetection(UnityAction callback)
        {
            if (detected == null)
                Engine.ticks.Add(Check);
            detected = callback;
            gameStart = Time.unscaledTime;
            deviceStart = Time.realtimeSinceStartup;
        }

        static void Check()
        {
            float device = Time.realtimeSinceStartup - deviceStart;
            if (detected == null || device < Interval)
                return;
            float game = Time.unscaledTime - gameStart;
            gameStart = Time.unscaledTime;
            deviceStart = Time.realtimeSinceStartup;
            if (game > device * Threshold)
            {
                UnityAction callback = detected;
                detected = null;
                Engine.ticks.Remove(Check);
                callback();
            }
        }
    }
}
