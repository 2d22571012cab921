using UnityEngine;
using System.Collections.Generic;

public class Activator : MonoBehaviour
{
    public List<GameObject> ToActivate = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        foreach(GameObject s in ToActivate)
        {
            s.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
