using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	[Fact]
	public void Boot_shows_play_with_ready_popup()
	{
		using (Game game = new Game())
		{
			game.Until(() => Backbone.StateManager.get_instance().main_state is flappy_play);
			Assert.Contains("flappy_ready", Scene.ActivePanels());
			Assert.True(game.Logged("[java] com.dalbelor.admob.PMAdUtil.displayAds()"));
			game.Until(() => game.Server.Profiles.Count == 1);
			Assert.True(game.Shows("label \"Tap to start\""));
			Assert.Empty(Host.Exceptions);
		}
	}
}
