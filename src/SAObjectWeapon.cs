/*
 * Declares a weapon object type that adds nothing to SAObject.
 */
using UnityEngine;

public class SAObjectWeapon : SAObject {

}
