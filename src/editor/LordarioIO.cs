// The same reader as StudioworkIO under its other name (see StudioworkIO.cs).
public class LordarioIO : BinaryIO
{
	public LordarioIO() : base(null) { }

	public LordarioIO(Blob _blob) : base(_blob) { }

	public static implicit operator StudioworkIO(LordarioIO io)
	{
		return io == null ? null : new StudioworkIO(io.blob);
	}
}
