/*
 * Encodes values as UTF-8 text lists split by commas or semicolons; builders join with a separator
 * and parsers split on the same one, so a value containing that separator comes back as several
 * pieces.
 */
using System.Collections.Generic;
using System.Text;
public class StringUtils {
	
	private static readonly System.Text.Encoding encoding = System.Text.Encoding.UTF8;
	private static readonly char separator = ',';
	
	public static byte[] GetBytesFromString(string s) {
		return encoding.GetBytes(s);
	}
	
	public static byte[] GetBytesFromParams(params object[] param) {
		return GetBytesFromString(GetCommaSeparatedParams(param));
	}
	
	public static string GetStringFromBytes(byte[] bytes) {
		return encoding.GetString(bytes);
	}
	
	public static string[] GetStringParamsFromString(string s) {
		// Empty fields survive the split: "a,,b" gives three entries, the middle one empty, and ""
		// gives one empty entry.
		return s.Split(separator);
	}
	
	public static string[] GetStringParamsFromBytes(byte[] bytes) {
		return GetStringFromBytes(bytes).Split(separator);
	}
	
	public static string GetCommaSeparatedParams(params object[] param) {
		var sb = new StringBuilder();
		foreach (var p in param) {
			sb.Append(p);
			sb.Append(",");
		}
		// Drops the trailing separator: (1, "a") builds "1,a," and returns "1,a"; no params give
		// "", while a single empty value leaves a lone "," because a length of 1 is not trimmed.
		if (sb.Length > 1) {
			sb.Remove(sb.Length - 1, 1);	
		}		
		return sb.ToString();
	}
	
	public static string GetSemicolonSeparatedParams(List<string> param) {
		var sb = new StringBuilder();
		foreach (var p in param) {
			sb.Append(p);
			sb.Append(";");
		}
		if (sb.Length > 1) {
			sb.Remove(sb.Length - 1, 1);	
		}		
		return sb.ToString();
	}
	
	public static string[] GetParamsSplitBySemicolon(string s) {
		return s.Split(';');
	}
}
