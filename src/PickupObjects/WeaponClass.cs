/*
 * Enumerates the three weapon kinds: sword, ax and shield.
 */
namespace PickupObjects
{
    enum WeaponClass 
    { 
        SWORD,
        AX, 
        SHIELD
    }

}
