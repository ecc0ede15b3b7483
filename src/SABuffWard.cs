/// <summary>
/// 와드(탐지기) 버프
/// </summary>
public class SABuffWard : SABuff
{

}
