/*
 * Color for a fish state within a percentage range.
 */
using System;
using UnityEngine;

[Serializable]
public class StatusColor
{
    public Color color;
    public FishStates state;
    public float minPercentage;
    public float maxPercentage;
}
