using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that dresses its widgets from the metadata of what they show (a purchase item, a
/// purchase result).
/// </summary>
public abstract class UIDecorator : MonoBehaviour
{
    public abstract void Decorate(Dictionary<string, object> metaData);
}
