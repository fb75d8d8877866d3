// Stand-in for the SGuard memory-protection library (SGuard.CSecureVar<T>). It only holds the value;
// nothing is hidden in memory.
namespace SGuard
{
	public class CSecureVar<T>
	{
		T value;

		public CSecureVar()
		{
		}

		public CSecureVar(T value)
		{
			this.value = value;
		}

		public T Get()
		{
			return value;
		}

		public void Set(T value)
		{
			this.value = value;
		}
	}
}
