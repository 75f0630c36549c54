/*
 * A serializable pair of one image's bytes and an XML string.
 */
using System;

[Serializable]
public struct MySaveFile
{
    public byte[] Image;

    public string Xml;
}
