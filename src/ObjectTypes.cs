// The ids are stored in saves and index PlayerController.ObjectCounts; the bombs come first.
public enum ObjectTypes
{
    Nothing = 0,
    TimerBomb = 1,
    MagneticBomb = 2,
    StickerBomb = 3,
    LineTurret = 4,
    BlastTurret = 5,
    HammerTrap = 6,
    SwingingHammerTrap = 7,
    SpikeTrap = 8,
    SlowTrap = 9,
    Wall = 10
}
