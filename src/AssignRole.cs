using System.Collections.Generic;
using UnityEngine;

public class AssignRole : MonoBehaviour
{
    public List<string> players = new List<string>();
    public List<string> villgers = new List<string>();
    public List<string> selected = new List<string>();
    public List<string> mafia = new List<string>();
    public string vengeful;
    public string doctor;
    public string wizard;
    // Start is called before the first frame update
    void Start()
    {
        villgers = new List<string>(players);
        int t_a;
        int t_b;
        int t_c;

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

        t_a = Random.Range(0, selected.Count);
        wizard = selected[t_a];

        t_b = 0;
        while(t_b == t_a && t_b <= 3){
            t_b = Random.Range(0, selected.Count);
        }
        doctor = selected[t_b];

        t_c = 0;
        while(t_c == t_b && t_b <= 3 || t_c == t_a && t_b <= 3)
        {
            t_c = Random.Range(0, selected.Count);
        }
        vengeful = selected[t_c];
    }

    // Update is called once per frame
    void Update()
    {
    }
}
