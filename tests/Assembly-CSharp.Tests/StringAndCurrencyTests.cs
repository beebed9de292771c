/*
 * Checks that parameters packed into bytes or semicolon lists unpack to the same strings, and that
 * currency symbols map to the expected codes.
 */
using Xunit;

// The message encoding the network modes share, and the store's currency symbols.
public class StringAndCurrencyTests
{
	[Fact]
	public void ACommaJoinedMessageGoesToBytesAndBack()
	{
		byte[] bytes = StringUtils.GetBytesFromParams("ShootRPC", 3, 1.5f, true);
		// Every value comes back as its string form, so the bool reads "True".
		Assert.Equal(new[] { "ShootRPC", "3", "1.5", "True" }, StringUtils.GetStringParamsFromBytes(bytes));
		// Calling with no parameters yields an empty string.
		Assert.Equal("", StringUtils.GetCommaSeparatedParams());
		Assert.Equal(new[] { "a", "b" }, StringUtils.GetParamsSplitBySemicolon(StringUtils.GetSemicolonSeparatedParams(new System.Collections.Generic.List<string> { "a", "b" })));
	}

	/// <summary>
	/// "€" is expected to become "EUR", while "$" and "USD" are expected back unchanged.
	/// </summary>
	[Theory]
	[InlineData("€", "EUR")]
	[InlineData("$", "$")]
	[InlineData("USD", "USD")]
	public void ACurrencySymbolGivesItsCode(string symbol, string code)
	{
		Assert.Equal(code, CurrencyTable.GetSymbolStringforCurrency(symbol));
	}
}
