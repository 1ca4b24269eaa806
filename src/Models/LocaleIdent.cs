/*
 * Locale identifiers; members count up from zero, Unknown is -1.
 */
namespace Dchecker.Models
{
	public enum LocaleIdent
	{
		En,
		EnShort,
		De,
		Fr,
		Es,
		It,
		Ja,
		JaShort,
		Zh,
		ZhShort,
		AuFull,
		AuFullShort,
		AuSimp,
		AuSimpShort,
		Unknown = -1
	}
}
