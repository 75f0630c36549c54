/*
 * A serializable record of one image's bytes and a plan list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct MySaveFiles
{
    public byte[] Image;

    public List<LightPlanInformation> Plans;
}
