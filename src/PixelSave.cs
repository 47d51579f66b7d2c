/*
 * Serializable record holding a uuid, an int history list and an int-to-short image map.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PixelSave {
    public string uuid;
    public List<int> history = new List<int>();
    public Dictionary<int, short> image = new Dictionary<int, short>();
}
