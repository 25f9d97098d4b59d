/*
 * Defines a tutorial state whose enter, exit and per-frame update hooks all do nothing.
 */
using UnityEngine;
public class TutorialStateCombat05 : TutorialManager.TutorialState
{
    public TutorialStateCombat05() : base()
    {
    }
    public override void OnEnterState()
    {
    }
    public override void OnExitState()
    {
    }
    public override void Update()
    {
    }
}
