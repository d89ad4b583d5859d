/*
 * Wraps one brain entry: its name, an availability flag that stays false until setAvailable(true),
 * and the renderers for the brain sprite, padlock, play button and points text. The object getters
 * hand back each renderer's GameObject, or null when that renderer is null, so callers can check
 * before toggling them.
 */
using UnityEngine;
using TMPro;

public class Brain
{
    private string name = string.Empty;
    private bool available;
    private SpriteRenderer brainSpriteRender;
    private SpriteRenderer padlockSpriteRender;
    private SpriteRenderer playSpriteRender;
    private TextMeshPro pointsTMP;


    public Brain(string name, SpriteRenderer brainRender, SpriteRenderer padlockRender, SpriteRenderer playRender, TextMeshPro pointsTMP)
    {
        this.name = name;
        this.brainSpriteRender = brainRender;
        this.padlockSpriteRender = padlockRender;
        this.playSpriteRender = playRender;
        this.pointsTMP = pointsTMP;      
    }


    public string getName()
    {
        return name;
    }

    public void setAvailable(bool value)
    {
        available = value;
    }

    public bool isAvailable()
    {
        return available;
    }

    public SpriteRenderer getBrainSpriteRender()
    {
        return brainSpriteRender;
    }

    public GameObject getPlayObject()
    {
        if (playSpriteRender != null)
        {
            return playSpriteRender.gameObject;
        }

        return null;
    }

    public GameObject getPadlockObject()
    {
        if (padlockSpriteRender != null)
        {
            return padlockSpriteRender.gameObject;
        }

        return null;
    }

    public GameObject getPointsTMPObject()
    {
        if (pointsTMP != null)
        {
            return pointsTMP.gameObject;
        }

        return null;
    }
}
