/*
 * Each frame, keeps the agent's object at 100 hp, sends the agent to a clicked point on the Wall
 * layer and calls Moving until isDestinationPos reports arrival.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public SANavMeshAgent navMesh;
    void Update()
    {
        if(null == navMesh)
            return;
        if(null == navMesh.objSrc)
            navMesh.objSrc = navMesh.gameObject.GetComponent<SAObject>();
        navMesh.objSrc.hp = 100;

        RaycastHit hit;
        if(Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Wall")))
        {
            navMesh.SetDestination(hit.point);
        }

        if(false == navMesh.isDestinationPos)
            navMesh.Moving(3.5f, 15.0f, 0.02f);
    }
}
