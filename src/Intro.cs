/*
 * Holds an inspector reference to a USSequencer, with no behaviour.
 */
using UnityEngine;

using PirateKings;

public class Intro: MonoBehaviour {
	
	public USSequencer Sequencer;
}
