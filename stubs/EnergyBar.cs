// Stand-in for Energy Bar Toolkit: EnergyBar (global namespace) holds the bar's value in 0..1,
// EnergyBarToolkit.EnergyBarSpawnerUGUI makes one bar for its object and shows it again when the
// object is enabled again. Nothing is drawn.
using System;
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    float value = 1f;

    public float ValueF { get { return value; } set { this.value = Math.Clamp(value, 0f, 1f); } }
}

namespace EnergyBarToolkit
{
    public class EnergyBarSpawnerUGUI : MonoBehaviour
    {
        public EnergyBar instance;

        void OnEnable()
        {
            if (instance == null)
            {
                instance = new GameObject(gameObject.name + " bar").AddComponent<EnergyBar>();
            }
            instance.gameObject.SetActive(true);
        }
    }
}
