/*
 * Names the game's abstract input actions, with None for no action.
 */
namespace RoboMiner2
{
    public enum GameKey
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Space,
        Dynamite,
        Map,
        Inventory,
        Cancel
    }
}
