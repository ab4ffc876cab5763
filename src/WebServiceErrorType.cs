/// <summary>
/// Kinds of web service error, numbered from zero in their declared order.
/// </summary>
internal enum WebServiceErrorType
{
	ParseError,
	JsonError,
	ResponseCountMismatch
}
