/*
 * Sub-chapter built on ChapitreClass, adding its own name, selection flag and question count;
 * unlike a chapter, it starts selected.
 */
using UnityEngine;


public class SousChapClass:ChapitreClass {
    private string name_ssChap;
    private bool selected_ssChap;
    private int nbrQuestion_ssChap;

    public SousChapClass() {
        Selected_ssChap = true;
    }

    public string Name_ssChap {
        get { return name_ssChap; }
        set { name_ssChap = value; }
    }

    public bool Selected_ssChap {
        get { return selected_ssChap; }
        set { selected_ssChap = value; }
    }

    public int NbrQuestion_ssChap {
        get { return nbrQuestion_ssChap; }
        set { nbrQuestion_ssChap = value; }
    }
}
