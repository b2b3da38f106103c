/*
 * Declares a component with no fields or behaviour.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SwitchRewiredTest : MonoBehaviour
{
}
