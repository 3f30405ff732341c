/*
 * Player class kinds and the four team colors as enums.
 */
namespace BelraDor.Player
{
    enum ClassType { _BASE, _HEAVY, _DEFENDER }

    enum TeamColor { _RED, _BLUE, _GREEN, _YELLOW }
}
