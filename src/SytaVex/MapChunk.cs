/*
 * Tracks whether a floor chunk is already taken as a spawn spot and keeps a list of linked
 * neighbouring chunks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SytaVex
{
    public class MapChunk : MonoBehaviour
    {
        /// <summary>
        /// Set by Map when it gives this chunk to a participant. A chunk starts unused when it is
        /// created.
        /// </summary>
        private bool _isUsed = false;

        private List<MapChunk> _neighbor = new List<MapChunk>();

        public bool IsUsed
        {
            get
            {
                return _isUsed;
            }
            set
            {
                _isUsed = value;
            }
        }

        /// <summary>
        /// Links both chunks. The reverse call adds this chunk to the neighbour's list, and the
        /// IsNeighbor check there stops the recursion after one step. Calling A.AddNeighbor(B)
        /// twice puts B in A's list twice, while A appears in B's list only once.
        /// </summary>
        public void AddNeighbor(MapChunk neighbor)
        {
            _neighbor.Add(neighbor);


            if (!neighbor.IsNeighbor(this))
            {
                neighbor.AddNeighbor(this);
            }
        }

        public bool IsNeighbor(MapChunk isNeighbor)
        {
            if (_neighbor.Contains(isNeighbor))
            {
                return true;
            }
            return false;
        }
    }

}
