/// <summary>
/// Holds a bar part's name, x position, x scale and visibility, set only by its constructors and
/// read by getters; the two-argument form leaves position and scale at 0.
/// </summary>
public class BarPart
{
    private string partName;
    private float posX;
    private float scaleX;
    private bool visible;

    public BarPart(string partName, float posX, float scaleX, bool visible)
    {
        this.partName = partName;
        this.posX = posX;
        this.scaleX = scaleX;
        this.visible = visible;
    }

    public BarPart(string partName, bool visible)
    {
        this.partName = partName;
        this.visible = visible;
    }


    public string getPartName()
    {
        return partName;
    }

    public float getPosX()
    {
        return posX;
    }

    public float getScaleX()
    {
        return scaleX;
    }

    public bool getVisible()
    {
        return visible;
    }
}
