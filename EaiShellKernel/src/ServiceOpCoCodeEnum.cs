namespace Eai.Shell.Kernel
{
	/// <summary>
	/// Operating company of a product or a declaration. The first members have the values of the
	/// portals' ServiceOpCoCodeEnum; Sage (the program's own code) and LGI are the shell's own and
	/// follow them. Stored by number (declarations), so new members go at the end.
	/// </summary>
	public enum ServiceOpCoCodeEnum
	{
		Unknown,
		Ciel,
		SageFrance,
		SageExpert,
		PaieSaas,
		Sage,
		LGI,
	}
}
