using System;
using DevExpress.CodeRush.Extensions;
using NorviDor;
using Xunit;
using Assert = Xunit.Assert;

namespace NorviDor.Tests
{
	public class SmartPasteTests
	{
		static SmartPasteExtension Provider(int priority, GetSmartPasteSuggestionsHandler handler)
		{
			SmartPasteExtension extension = new SmartPasteExtension();
			extension.Priority = priority;
			extension.GetSmartPasteSuggestions += handler;
			return extension;
		}

		[Fact]
		public void GetSuggestions_AsksProvidersInPriorityOrder_AndSkipsOneThatFails()
		{
			SmartPasteExtensionCollection providers = new SmartPasteExtensionCollection();
			providers.Add(Provider(20, (s, ea) => ea.AddSuggestion("late " + ea.ClipboardText, false, "late")));
			providers.Add(Provider(5, (s, ea) => { throw new InvalidOperationException("broken provider"); }));
			providers.Add(Provider(10, (s, ea) => ea.AddSuggestion("early " + ea.ClipboardText, true, "early")));
			providers.SortByPriority();

			SmartPasteSuggestion[] suggestions = providers.GetSuggestions("x");

			Assert.Equal(2, suggestions.Length);
			Assert.Equal("early x", suggestions[0].Suggestion);
			Assert.True(suggestions[0].Format);
			Assert.Equal("late x", suggestions[1].Suggestion);
		}
	}
}
