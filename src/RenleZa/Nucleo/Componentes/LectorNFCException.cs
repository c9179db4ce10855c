/*
 * Defines the NFC reader exceptions: a base LectorNFCException deriving from ElneTia, and subtypes
 * for permission, not enabled, not available and not supported. Each offers empty, message, and
 * message-plus-inner constructors. AbrirLectorAsync throws the availability subtypes, and its
 * catch lets any LectorNFCException through without wrapping.
 */
using RenleZa.Nucleo.Elementos;

namespace RenleZa.Nucleo.Componentes;

	public class LectorNFCException : ElneTia
	{
		/// <summary>
		/// Passes a null message to the base; the subtypes' parameterless constructors chain here.
		/// </summary>
		public LectorNFCException() : base(null)
		{

		}

		public LectorNFCException(string message) : base(message)
		{

		}

		public LectorNFCException(string message, Exception inner) : base(message, inner)
		{

		}
	}

public class LectorNFCPermissionException : LectorNFCException
{
	public LectorNFCPermissionException()
	{
		 
	}

	public LectorNFCPermissionException(string message) : base(message)
	{
		 
	}

	public LectorNFCPermissionException(string message,Exception inner) : base(message,inner)
	{
		 
	}
}

public class LectorNFCNotEnabledException : LectorNFCException
{
	public LectorNFCNotEnabledException()
	{

	}

	public LectorNFCNotEnabledException(string message) : base(message)
	{

	}

	public LectorNFCNotEnabledException(string message, Exception inner) : base(message, inner)
	{

	}
}

public class LectorNFCNotAvaiableException : LectorNFCException
{
	public LectorNFCNotAvaiableException()
	{

	}

	public LectorNFCNotAvaiableException(string message) : base(message)
	{

	}

	public LectorNFCNotAvaiableException(string message, Exception inner) : base(message, inner)
	{

	}
}
	public class LectorNFCNotSupportedException : LectorNFCException
	{
		public LectorNFCNotSupportedException()
		{

		}

		public LectorNFCNotSupportedException(string message) : base(message)
		{

		}

		public LectorNFCNotSupportedException(string message, Exception inner) : base(message, inner)
		{

		}
	}
