using UnityEngine;
using System;

/// <summary>
/// Inherits from Decorative.
/// Decorative that can be activated (available to use).
/// </summary>
public class Special : Decorative
{
    #region Properties
    
    /// <summary>
    /// The date of the next activation.
    /// </summary>
    public DateTime nextActivation;
    #endregion
}
