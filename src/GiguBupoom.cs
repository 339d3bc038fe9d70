using UnityEngine;

/// <summary>
/// Base of the components a tool adds to the food it cooks (MeltingEumsik, NambiEumsik,
/// TuigimgiEumsik); a tool's ComponentToAttach names the type to add.
/// </summary>
public class GiguBupoom : MonoBehaviour
{
}
