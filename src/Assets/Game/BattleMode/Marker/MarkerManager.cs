/*
 * Pools decision markers in a stack: GetMarkerInstance pops the most recently released marker or,
 * when none is left, instantiates the config's prefab, and ReleaseMarkerInstance hides a marker
 * before pushing it back.
 */
using System.Collections.Generic;
using Code.OfficeGame.BattleMode.Actions.Player;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Marker
{
    public class MarkerManager
    {
        private readonly PlayerDecisionMarkerConfig _config;
        private readonly Stack<PlayerDecisionMarker> _releasedMarkers = new Stack<PlayerDecisionMarker>();

        public MarkerManager(PlayerDecisionMarkerConfig config)
        {
            _config = config;
        }

        public PlayerDecisionMarker GetMarkerInstance()
        {
            // A popped marker is still toggled off from its release, while a fresh instance has
            // whatever state the prefab has, so showing it is left to the caller.
            return _releasedMarkers.Count > 0
                ? _releasedMarkers.Pop()
                : Object.Instantiate(_config.PlayerDecisionMarkerPrefab);
        }

        public void ReleaseMarkerInstance(PlayerDecisionMarker marker)
        {
            marker.Toggle(false);
            _releasedMarkers.Push(marker);
        }
    }
}
