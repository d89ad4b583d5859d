using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// Returns null when the component's transform is not a RectTransform.
    /// </summary>
    public static RectTransform rectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }
}
