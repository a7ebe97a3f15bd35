/*
 * A singleton container whose Init does nothing.
 */
using UnityEngine;

public class GeneralFxContainer : JellySingleton<GeneralFxContainer, GeneralFxContainer>
{
    public override void Init()
    {
    }
}
