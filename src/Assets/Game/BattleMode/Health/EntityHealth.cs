/*
 * Keeps an entity's current HealthData in an R3 reactive property: SetHealthData replaces the
 * value, and subscribers observe changes through the read-only HealthData view.
 */
using R3;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health
{
    public class EntityHealth : MonoBehaviour
    {
        private readonly ReactiveProperty<HealthData> _healthData = new ReactiveProperty<HealthData>();

        public ReadOnlyReactiveProperty<HealthData> HealthData => _healthData;

        public void SetHealthData(HealthData healthData)
        {
            _healthData.Value = healthData;
        }
    }
}
