/*
 * A component whose only member is a skillText reference, assigned from outside.
 */
using Ui;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class BattleRevivalFrame:ModifyableBehaviou{
	public Text skillText;
}
