/*
 * Two tests that load the card data through the main menu's DataManager and check what it builds.
 * Each test starts the FetchTfcqData coroutine and drives the scene until isPopulateFinished is
 * set, with a limit of 2. The first test checks the shipped file: the global rules, the meme types
 * and rarities, a set of card ids, and that each effect type comes out as its own Data_Effect
 * subclass. The second test renames one effect kind in the JSON text before loading and expects
 * that effect to load as a plain Data_Effect.
 */
using System.Linq;
using Xunit;

public class DataLoadTests
{
    [Fact]
    public void ShippedCardDataLoadsThroughFetchTfcqData()
    {
        Scenes.Load("MainMenu");
        var data = DataManager.Instance;
        data.StartCoroutine(data.FetchTfcqData());
        // Loading runs as a coroutine, so the test has to drive frames until the flag is set;
        // reading the data before that would see it half built.
        Scenes.RunUntil(() => data.isPopulateFinished, 2);

        var rules = data.GlobalDataSets[0];
        Assert.Equal(20, rules.Player_StartHp);
        Assert.Equal(100, rules.Player_MaxRage);
        Assert.Equal(5, rules.PlayerHand_NbCardMax);
        Assert.Equal(4, data.Meme_Types.Count);
        Assert.Equal(new[] { e_MemeRarity.COMMON, e_MemeRarity.UNCOMMON, e_MemeRarity.RARE, e_MemeRarity.EPIC },
            data.Meme_Rarities.Select(r => r.Type));
        Assert.NotEmpty(data.Meme_Extensions);
        foreach (int id in new[] { 1, 2, 3, 4, 10, 12, 13, 15, 23, 24, 25, 39, 40, 46, 49, 51, 74, 94, 108, 113, 114, 125 })
            Assert.True(data.Memes.ContainsKey(id), "card " + id);

        // Each effect type in the table must occur at least once across all cards, and every
        // effect of that type must be exactly the mapped class; Assert.IsType rejects subclasses.
        var effects = data.Memes.Values.SelectMany(m => m.Effects).ToList();
        var kinds = new (e_EffectType type, System.Type cls)[]
        {
            (e_EffectType.SPAWN, typeof(Data_Effect_Spawn)), (e_EffectType.REFRESH, typeof(Data_Effect_Refresh)),
            (e_EffectType.DEAL, typeof(Data_Effect_Deal)), (e_EffectType.HEAL, typeof(Data_Effect_Heal)),
            (e_EffectType.GIVE_RAGE, typeof(Data_Effect_GiveRage)), (e_EffectType.DRAW, typeof(Data_Effect_Draw)),
            (e_EffectType.PUT_MEME, typeof(Data_Effect_Put)), (e_EffectType.TRANSFORM_MEME, typeof(Data_Effect_Transform)),
            (e_EffectType.DESTROY_MEME, typeof(Data_Effect_Destroy)), (e_EffectType.DISCARD_MEME, typeof(Data_Effect_Discard)),
            (e_EffectType.SWAP, typeof(Data_Effect_Swap)),
        };
        foreach (var (type, cls) in kinds)
        {
            var ofType = effects.Where(e => e.Type == type).ToList();
            Assert.NotEmpty(ofType);
            Assert.All(ofType, e => Assert.IsType(cls, e));
        }
    }

    [Fact]
    public void AnEffectOfAnUnknownTypeLoadsAsAPlainEffect()
    {
        Scenes.Load("MainMenu");
        var data = DataManager.Instance;
        // The quoted name is replaced as it stands in the JSON text, so SWAP effects get a type
        // name the loader does not know. The asserts then expect exactly one plain Data_Effect and
        // no effect left typed SWAP.
        data.DataContentAsset = new UnityEngine.TextAsset(Game.DataFile("Cards.json").text.Replace("\"SwapEffect\"", "\"NewEffect\""));
        data.StartCoroutine(data.FetchTfcqData());
        Scenes.RunUntil(() => data.isPopulateFinished, 2);

        var effects = data.Memes.Values.SelectMany(m => m.Effects).ToList();
        Assert.Single(effects, e => e.GetType() == typeof(Data_Effect));
        Assert.DoesNotContain(effects, e => e.Type == e_EffectType.SWAP);
    }
}
