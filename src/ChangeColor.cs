/*
 * Lets UI sliders and pointer clicks recolour this object. It writes to its Renderer's material
 * colour when it has a Renderer, and to its Light colour otherwise. The three setters all go
 * through OnValueChanged, while a click sets a random opaque colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeColor : MonoBehaviour, IPointerClickHandler
{

    void OnEnable()
    {
    }

    public void SetRed(float value)
    {
        OnValueChanged(value, 0);
    }

    public void SetGreen(float value)
    {
        OnValueChanged(value, 1);
    }

    public void SetBlue(float value)
    {
        OnValueChanged(value, 2);
    }

    /// <summary>
    /// channel indexes Color as 0 red, 1 green, 2 blue, so SetGreen(0.5) on (1,0,0,1) gives
    /// (1,0.5,0,1). With neither component present, the edit goes to a local white and is dropped.
    /// </summary>
    public void OnValueChanged(float value, int channel)
    {
        Color color = Color.white;

        if (GetComponent<Renderer>() != null)
        {
            color = GetComponent<Renderer>().material.color;
        }
        else if (GetComponent<Light>() != null)
        {
            color = GetComponent<Light>().color;
        }

        color[channel] = value;

        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = color;
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = color;
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = (new Color(Random.value, Random.value, Random.value, 1));
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = (new Color(Random.value, Random.value, Random.value, 1));
        }
    }
}
