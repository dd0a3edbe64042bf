/*
 * At start, draws six distinct names at random from players into selected and leaves everyone else
 * in villgers. Three of those six then move into mafia, and the remaining three each receive one
 * special role: wizard, doctor or vengeful. Each step consumes the list the previous step
 * produced, so the order of the three blocks matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssignRole : MonoBehaviour
{
    public List<string> players = new List<string>();
    /// <summary>
    /// Begins as a copy of players and loses each name picked into selected.
    /// </summary>
    public List<string> villgers = new List<string>();
    /// <summary>
    /// Holds the six picks and shrinks to three once the mafia are moved out.
    /// </summary>
    public List<string> selected = new List<string>();
    public List<string> mafia = new List<string>();
    public string vengeful;
    public string doctor;
    public string wizard;
    // Start is called before the first frame update
    void Start()
    {
        villgers = new List<string>(players);
        int wizardIndex;
        int doctorIndex;
        int vengefulIndex;

        // Rejection sampling: an index is redrawn while its name is already in selected, so the
        // six picks end up distinct.
        for(int i = 0; i < 6; i++)
        {
            int rando = -1;
            while (rando == -1)
            {
                rando = Random.Range(0, players.Count);
                if (selected.Contains(players[rando]))
                {
                    rando = -1;
                }
            }
            if(!selected.Contains(players[rando]))
            {
                selected.Add(players[rando]);
                villgers.Remove(players[rando]);
            }
        }

        // Same redraw scheme over selected; each mafia pick is removed from selected, leaving
        // three names.
        for(int i = 0; i < 3; i++)
        {
            int rando = -1;
            while (rando == -1)
            {
                rando = Random.Range(0, selected.Count);
                if (mafia.Contains(selected[rando]))
                {
                    rando = -1;
                }
            }
            if(!mafia.Contains(selected[rando]))
            {
                mafia.Add(selected[rando]);
                selected.Remove(selected[rando]);
            }
        }

        // The wizard is chosen uniformly from the three remaining names.
        wizardIndex = Random.Range(0, selected.Count);
        wizard = selected[wizardIndex];

        doctorIndex = 0;
        // The doctor index starts at 0 and is redrawn only while it equals wizardIndex; for
        // example, wizardIndex 2 keeps the doctor at 0.
        while(doctorIndex == wizardIndex && doctorIndex <= 3){
            doctorIndex = Random.Range(0, selected.Count);
        }
        doctor = selected[doctorIndex];

        vengefulIndex = 0;
        // The vengeful index is redrawn while it matches either the doctor or the wizard index, so
        // the three roles land on different names.
        while(vengefulIndex == doctorIndex && doctorIndex <= 3 || vengefulIndex == wizardIndex && doctorIndex <= 3)
        {
            vengefulIndex = Random.Range(0, selected.Count);
        }
        vengeful = selected[vengefulIndex];
    }

    // Update is called once per frame
    void Update()
    {
    }
}
