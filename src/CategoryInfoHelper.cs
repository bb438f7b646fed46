/*
 * Serializable record pairing a category name with its localization IDs and its icon texture.
 */
using System;
using UnityEngine;

[Serializable]
public class CategoryInfoHelper
{
    public string CategoryName;
    public string CategoryLocID;
    public Texture CategoryIcon;
    public string CategoryDescriptionID;
}
