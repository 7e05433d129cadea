/*
 * Attribute that stores a display name string in its Name field.
 */
using System;

public class DisplayNameAttribute : Attribute
{
    public string Name;

    public DisplayNameAttribute(string name)
    {
        Name = name;
    }
}
