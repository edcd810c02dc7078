/*
 * Serializable data holders for JSON level descriptions, plus a generic wrapper that keeps a typed
 * array under one field.
 */
using UnityEngine;

namespace SytaVex
{
    [System.Serializable]
    public class LevelJson
    {
        public int width;
        public int height;
        public int mapComponent;
        public int wallComponent;
        public int nbPlayer;
        public string[] grid;
    }

    [System.Serializable]
    public class ObjectJson<T>
    {
        public T[] data;
    }
}
