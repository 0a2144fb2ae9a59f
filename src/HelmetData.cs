/*
 * Helmet item data that adds a gender string and two colours. The constructor defaults them to
 * "m", white and black, on top of the base item defaults.
 */
using UnityEngine;

public class HelmetData : ItemData
{
    public string gender { get; set; }

    public HelmetData() : base()
    {
        a_colour = Color.white;
        b_colour = Color.black;
        gender = "m";
    }

    protected Color _a_colour;
    public Color a_colour
    {
        get { return this._a_colour; }
        set { this._a_colour = value; }
    }


    protected Color _b_colour;
    public Color b_colour
    {
        get { return this._b_colour; }
        set { this._b_colour = value; }
    }

}
