/*
 * Empty subclass that marks food the melting machine acts on.
 */
using UnityEngine;

public class MeltingEumsik : GiguBupoom
{
}
