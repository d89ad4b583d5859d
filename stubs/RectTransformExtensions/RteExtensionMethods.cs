// Stand-in for the RectTransform Extension methods package (RteExtensionMethods): positions and sizes of a
// RectTransform in other coordinate systems. Here a position is the local position, normalized ones are divided
// by the parent's size (the screen at the root), so what a setter sets, the getter reads back.
using UnityEngine;

public enum CoordinateSystem { IgnoreAnchorsAndPivot, IgnoreAnchorsAndPivotNormalized, AsChildOfCanvas, AsChildOfCanvasNormalized }

public enum AnchorsCoordinateSystem { InsideCanvas, AsChildOfCanvas }

public static class RteExtensionMethods
{
    static Vector2 unit(RectTransform self, CoordinateSystem system)
    {
        if (system == CoordinateSystem.IgnoreAnchorsAndPivot || system == CoordinateSystem.AsChildOfCanvas) return new Vector2(1, 1);
        RectTransform parent = self.parent as RectTransform;
        return parent != null ? new Vector2(parent.rect.width, parent.rect.height) : new Vector2(Screen.width, Screen.height);
    }

    public static Vector2 GetPosition(this RectTransform self, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtePivotCentered = false)
    {
        Vector2 u = unit(self, coordinateSystem);
        return new Vector2(self.localPosition.x / u.x, self.localPosition.y / u.y);
    }

    public static void SetPosition(this RectTransform self, Vector2 position, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtePivotCentered = false)
    {
        Vector2 u = unit(self, coordinateSystem);
        self.localPosition = new Vector3(position.x * u.x, position.y * u.y, self.localPosition.z);
    }

    public static void SetPositionX(this RectTransform self, float x, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtePivotCentered = false)
    {
        self.SetPosition(new Vector2(x, self.GetPosition(coordinateSystem).y), coordinateSystem);
    }

    public static void SetPositionY(this RectTransform self, float y, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtePivotCentered = false)
    {
        self.SetPosition(new Vector2(self.GetPosition(coordinateSystem).x, y), coordinateSystem);
    }

    public static Vector2 GetSize(this RectTransform self, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot)
    {
        Vector2 u = unit(self, coordinateSystem);
        return new Vector2(self.rect.width / u.x, self.rect.height / u.y);
    }

    public static Vector2 GetAnchorsPosition(this RectTransform self, AnchorsCoordinateSystem coordinateSystem = AnchorsCoordinateSystem.InsideCanvas, bool rtePivotCentered = false)
    {
        return self.anchors;
    }

    public static void SetAnchorsPositionY(this RectTransform self, float y, AnchorsCoordinateSystem coordinateSystem = AnchorsCoordinateSystem.InsideCanvas, bool rtePivotCentered = false, bool setPositionAfter = false)
    {
        self.anchors = new Vector2(self.anchors.x, y);
    }
}
