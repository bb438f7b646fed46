using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// A screen whose parts are bound by tag: its RagTagAssembler binds the [RagTag] fields and
/// [RagTagButton] methods of the screen again before every push.
/// </summary>
[RequireComponent(typeof(RagTagAssembler))]
public class RagTagScreen : UIScreen
{
    public override void OnPush()
    {
        GetComponent<RagTagAssembler>().Assemble();
        base.OnPush();
    }
}
