using UnityEngine;

/// <summary>
/// Receives the colour chosen in a colour picker; id names the picker.
/// </summary>
public interface IColorReceiver
{
    void OnColorUpdate(string id, Color col);
}
