// Stands in for EZGUI's UIPanel: a group of controls.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
