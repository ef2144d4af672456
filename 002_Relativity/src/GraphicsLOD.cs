/// <summary>
/// Graphics detail levels; TOTAL comes after the three levels, so it equals their count.
/// </summary>
public enum GraphicsLOD
{
	LOW,
	MED,
	HIGH,
	TOTAL
}
