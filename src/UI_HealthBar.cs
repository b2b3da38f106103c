/*
 * A boss's health bar on the HUD (Forest_BossManager.Health_Robot). The boss fight only holds it:
 * nothing reads or sets it.
 */
using UnityEngine;

public class UI_HealthBar : MonoBehaviour
{
}
