/// <summary>
/// Photon RaiseEvent codes sent by the game (1 and 2 are the team-make popup's own codes; 199 is
/// GPhotonManager.E_RAISE_EVENT.RoomUpdateTime).
/// </summary>
public class IDEvent
{
	public enum E_TYPE : byte
	{
		UpdateLevel = 3,		// AI players' levels to be set (SAAIPlayerManager.UpdateLevel); cached in the room
	}
}
