/*
 * Loads five JSON datasets (rule sets, card types, rarities, extensions and cards) and turns them
 * into ScriptableObject game data. With Use_LocalEmbededJson set, each loader reads an embedded
 * TextAsset; otherwise FetchTfcqData runs ImportData per dataset, which may download a fresh copy
 * into a cache file under the save path before that file is read. Each loader fills its JSON_*
 * list and adds one to loadingData_Step, and WaitForData holds FetchTfcqData until that counter
 * reaches five. PopulateData then converts the lists into GlobalDataSets, the Meme_* lists and the
 * Memes dictionary and sets isPopulateFinished. Init, run from Awake, must come first because it
 * supplies data_rootPath and dataLoader.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using LitJson;
using Root.DesignPatterns;
using Root.Settings;
using Stormancer.Specific.Profiles;
using UnityEngine;
using System.Security.Cryptography;
using System.IO;




/// <summary>
/// Singleton holding both the raw parsed JSON and the built game data. Every list here is only
/// appended to, so a second load adds entries next to the first rather than replacing them.
/// </summary>
public class DataManager : SingletonPattern<DataManager>
{
    /// <summary>
    /// True reads the five TextAssets below and never touches the network or cache files. False
    /// makes FetchTfcqData build cache paths and go through ImportData.
    /// </summary>
    public bool Use_LocalEmbededJson = true;

    /// <summary>
    /// Embedded sources used only when Use_LocalEmbededJson is true: DataContentAsset feeds the
    /// card loader, DataExtAsset the extensions, DataRarAsset the rarities, DataSetAsset the rule
    /// sets and DataTypesAsset the card types.
    /// </summary>
    public TextAsset DataContentAsset;
    public TextAsset DataExtAsset;
    public TextAsset DataRarAsset;
    public TextAsset DataSetAsset;
    public TextAsset DataTypesAsset;

    /// <summary>
    /// Bare file names; FetchTfcqData joins each one to data_rootPath with "/". For example, a save
    /// path "P" gives "P/DataContent.tfcg" for the card cache.
    /// </summary>
    public string JsonCache_Cards_FileName = "DataContent.tfcg";
    public string JsonCache_RulesSet_FileName = "DataSet.tfcg";
    public string JsonCache_CardTypes_FileName = "DataTypes.tfcg";
    public string JsonCache_CardRarities_FileName = "DataRar.tfcg";
    public string JsonCache_CardExtensions_FileName = "DataExt.tfcg";

    // This allow us to check MD5 hash of a file and compare it with the stored MD5 hash inside Stormancer
    // Default return string.empty
    string GetMD5_ForFile(string _filePath)
    {
        // Stays empty when the file is absent, so a missing cache sends an empty hash to the
        // server.
        string result = string.Empty;
        if (File.Exists(_filePath))
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(_filePath))
                {
                    // MD5 yields 16 bytes, which Base64 turns into a 24-character string. This is
                    // the form ValidateHash receives.
                    result = System.Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Decides for one dataset whether the cached file can be reused or must be downloaded, then
    /// either loads the cache directly or starts a request whose callback writes and loads it. The
    /// coroutine yields only while waiting for server tasks. Once the download call returns it
    /// ends, so loadingData_Step, not this coroutine, shows when the data has actually been loaded.
    /// </summary>
    IEnumerator ImportData(e_JsonUrlType _urlType, string _filePath)
    {
        // Existence is tested here through ES2, while GetMD5_ForFile tests it with File.Exists.
        bool fileExists = ES2.Exists(_filePath);
        bool hashIsValid = true;

        // 1 : check if a localCache file exists
        bool downloadAndCache_Json = false;

        // Computed before any server call so the same value can be sent for validation. The log
        // lets the value be compared with the server's hash.
        string localMD5 = GetMD5_ForFile(_filePath);
        Debug.Log("localMD5 for file "  + _filePath  + " = " + localMD5);

        // Outside production this stays true but has no effect, because the download decision
        // below also requires IsInProd.
        hashIsValid = true;
       
        // Filled only when the server reports a mismatch and returns a URL; otherwise the empty
        // string is what reaches LoadJson_BestHttp_Delegate.
        string newUrl_WhenHashNotValid = string.Empty;

        // Only on non localPlay
        if (dataLoader.IsInProd())
        {
            // Fetch stormancers one and validate the hash, if not proceed
            var profileServiceTask = ClientProvider.GetService<ProfileService>("services");
            // Suspends the coroutine until the service task completes, faulted or not.
            yield return profileServiceTask.AsCouroutine();

            if (profileServiceTask.IsFaulted)
            {
                Debug.LogError(profileServiceTask.Exception);
                // Without the service the hash is not checked: the file counts as changed and is
                // downloaded from its default URL.
                hashIsValid = false;
            }
            else
            {
                // Stored in a field, but within this code it is used only inside this method.
                profileService = profileServiceTask.Result;

                // This URL is used only in the log messages below; the download itself is started
                // from the enum value.
                string url = dataLoader.GetJsonUrl((int)_urlType);

                string stormancerJsonIdentifier = string.Empty;

                // Maps the dataset to the identifier the server uses for its stored hash. A type
                // not listed leaves the identifier empty.
                switch (_urlType)
                {
                    case e_JsonUrlType.EXPORT_CARDS: stormancerJsonIdentifier = "cardList"; break;
                    case e_JsonUrlType.EXPORT_CARD_EXTENSIONS: stormancerJsonIdentifier = "extensions"; break;
                    case e_JsonUrlType.EXPORT_CARD_RARITIES: stormancerJsonIdentifier = "rarities"; break;
                    case e_JsonUrlType.EXPORT_CARD_TYPES: stormancerJsonIdentifier = "types"; break;
                    case e_JsonUrlType.EXPORT_CONFIG: stormancerJsonIdentifier = "config"; break;
                }

                // Hash validation
                var hashValidation = profileService.ValidateHash(stormancerJsonIdentifier, localMD5);
                yield return hashValidation.AsCouroutine();

                // A failed check counts as a mismatch: the file is downloaded from its default URL.
                if (hashValidation.IsFaulted)
                    Debug.LogError(hashValidation.Exception);
                Dto.SingleHashValidationResult hashValidationResult = hashValidation.IsFaulted ? new Dto.SingleHashValidationResult() : hashValidation.Result;

                if (!hashValidationResult.Success)
                {
                    Debug.Log("Hashes pb " + url + " / " + hashValidationResult.Url);
                    hashIsValid = false;

                    // The URL the server returns on mismatch becomes the download source passed to
                    // the request below.
                    newUrl_WhenHashNotValid = hashValidationResult.Url;
                    Debug.Log("New  url " + newUrl_WhenHashNotValid);
                }
                else
                {
                    Debug.Log("Hashes validated for " + _urlType + " ( " + url + ")");
                    hashIsValid = true;
                }
            }

        }
        

        
      
        // #3 - If cached already, we now fetch the JSON - 
        // #3 - Only if localDATA or WASN'T ALREADY FILLED IN

        if (fileExists && dataLoader.IsInProd() && hashIsValid == true)
        {
            downloadAndCache_Json = false;
        }
        else
        {
            // Doesn't exist, download and cache
            downloadAndCache_Json = true;
        }


        if (downloadAndCache_Json)
        {
            // The target path comes from the per-type field. FetchTfcqData passes that same field
            // as _filePath, so both refer to one file.
            string filePath = string.Empty;

            switch (_urlType)
            {
                case e_JsonUrlType.EXPORT_CARDS: filePath = jsonCache_Cards_FullPath; break;
                case e_JsonUrlType.EXPORT_CONFIG: filePath = jsonCache_RuleSet_FullPath; break;
                case e_JsonUrlType.EXPORT_CARD_TYPES: filePath = jsonCache_CardTypes_FullPath; break;
                case e_JsonUrlType.EXPORT_CARD_RARITIES: filePath = jsonCache_CardRarities_FullPath; break;
                case e_JsonUrlType.EXPORT_CARD_EXTENSIONS: filePath = jsonCache_CardExtensions_FullPath; break;
            }

            // The dataset is identified to the loader by its enum value as an int. The last
            // argument carries the server-supplied URL, which stays empty when no mismatch was
            // reported.
            dataLoader.LoadJson_BestHttp_Delegate((int)_urlType, HTTPMethods.Get, (HTTPRequest request, HTTPResponse response) =>
            {
                // Action to perform according to a certain URL Request we just executed
                if (DataManager.RequestOrResponseContainsError(request, response))
                {
                    // A failed request keeps the cached copy and loads it; without one the step
                    // counter is not advanced for this file.
                    if (ES2.Exists(filePath))
                        LoadCacheFile(_urlType);
                    return;
                }

                // The downloaded text fully replaces the cached file, and the loader below then
                // reads it back from the same path. A later run can therefore hash the new copy.
                if (response != null)
                {
                    if (ES2.Exists(filePath))
                    {
                        ES2.Delete(filePath);
                    }

                    System.IO.File.WriteAllText(filePath, response.DataAsText);
                    // Logs the new file's hash so it can be compared with the one the server
                    // holds.
                    Debug.Log(GetMD5_ForFile(filePath));
                }

                // Runs after a successful write, and also when no error was reported but the
                // response is null. In that case it reads whatever the path already holds.
                LoadCacheFile(_urlType);
            }, string.Empty, newUrl_WhenHashNotValid);
        }
        else
        {
            // If no need to fetch Json at all anymore since I already have that file saved and ready to use in localFile
            LoadCacheFile(_urlType);
        }
    }

    /// <summary>
    /// Dispatches to the loader for one dataset. Every branch reads from the cache path or embedded
    /// asset and adds one to loadingData_Step. An enum value not listed loads nothing and leaves
    /// the counter unchanged.
    /// </summary>
    void LoadCacheFile(e_JsonUrlType _urlType)
    {
        switch (_urlType)
        {
            case e_JsonUrlType.EXPORT_CARDS: LoadCards_FromCache(); break;
            case e_JsonUrlType.EXPORT_CONFIG: LoadRules_FromCache(); break;
            case e_JsonUrlType.EXPORT_CARD_TYPES: LoadCardTypes_FromCache(); break;
            case e_JsonUrlType.EXPORT_CARD_RARITIES: LoadCardRarities_FromCache(); break;
            case e_JsonUrlType.EXPORT_CARD_EXTENSIONS: LoadCardExtensions_FromCache(); break;
        }
    }

    /// <summary>
    /// Polls the shared counter rather than waiting on the download callbacks directly, because
    /// ImportData can end before its callback has run.
    /// </summary>
    IEnumerator WaitForData()
    {
        // Five is the number of loaders: rules, types, rarities, extensions and cards each add
        // exactly one to loadingData_Step. If a download fails with no cached copy, that loader
        // never runs and this loop keeps waiting.
        while (loadingData_Step < 5)
        {
            // Yielding zero resumes the loop on the next frame.
            yield return 0;
        }
    }

    /// <summary>
    /// Main function
    /// </summary>
    /// <returns></returns>
    public IEnumerator FetchTfcqData()
    {
        // Get Cached FilePaths for Inventory
        if (Use_LocalEmbededJson == false)
        {
            // Cache paths are set only in this branch, since the embedded branch never reads them.
            jsonCache_Cards_FullPath = data_rootPath + "/" + JsonCache_Cards_FileName;
            jsonCache_RuleSet_FullPath = data_rootPath + "/" + JsonCache_RulesSet_FileName;
            jsonCache_CardTypes_FullPath = data_rootPath + "/" + JsonCache_CardTypes_FileName;
            jsonCache_CardRarities_FullPath = data_rootPath + "/" + JsonCache_CardRarities_FileName;
            jsonCache_CardExtensions_FullPath = data_rootPath + "/" + JsonCache_CardExtensions_FileName;

            // Order is config, types, rarities, extensions, then cards. Each ImportData finishes
            // its server checks before the next one starts, but downloads already under way may
            // complete in any order.
            yield return StartCoroutine(ImportData(e_JsonUrlType.EXPORT_CONFIG, jsonCache_RuleSet_FullPath));
            yield return StartCoroutine(ImportData(e_JsonUrlType.EXPORT_CARD_TYPES, jsonCache_CardTypes_FullPath));
            yield return StartCoroutine(ImportData(e_JsonUrlType.EXPORT_CARD_RARITIES, jsonCache_CardRarities_FullPath));
            yield return StartCoroutine(ImportData(e_JsonUrlType.EXPORT_CARD_EXTENSIONS, jsonCache_CardExtensions_FullPath));
            yield return StartCoroutine(ImportData(e_JsonUrlType.EXPORT_CARDS, jsonCache_Cards_FullPath));
        }
        else
        {
            // These run synchronously and each adds one step, so by the time WaitForData runs the
            // counter is already five and it returns without yielding.
            LoadRules_FromCache();
            LoadCardTypes_FromCache();
            LoadCardRarities_FromCache();
            LoadCardExtensions_FromCache();
            LoadCards_FromCache();
        }


        // Without this wait PopulateData could run on half-filled JSON lists.
        yield return StartCoroutine(WaitForData());


        // Runs once all five loaders have reported, converting the JSON lists into the game data
        // objects.
        PopulateData();
    }

    /// <summary>
    /// Builds ScriptableObject instances from the JSON lists. Extensions, rarities and types are
    /// built before cards because the card loop resolves its extension, type and rarity by
    /// searching those lists. Each object's asset name is "id - name", which makes it readable in
    /// the inspector.
    /// </summary>
    void PopulateData()
    {
        foreach (var rulesSet in JSON_RulesSet)
        {
            var data_RuleSet = ScriptableObject.CreateInstance<Data_GlobalSet>();
            // Example: a rule set with id 1 and name "Standard" is named "1 - Standard".
            data_RuleSet.name = rulesSet.id + " - " + rulesSet.name;

            data_RuleSet.Id = rulesSet.id;
            data_RuleSet.Name = rulesSet.name;

            data_RuleSet.TurnDuration = rulesSet.round_duration;
            data_RuleSet.PlayerHand_NbCardMax = rulesSet.player_hand_nbCardMax;
            data_RuleSet.PlayerHand_NbCardMax_OnStart = rulesSet.player_hand_nbCardMax_OnStart;
            data_RuleSet.Player_MaxHhp = rulesSet.player_max_hp;
            data_RuleSet.Player_StartHp = rulesSet.player_start_hp;
            data_RuleSet.Player_MaxRage = rulesSet.player_max_rage;
            data_RuleSet.Player_StartRage = rulesSet.player_start_rage;
            data_RuleSet.Player_RageGain_OnDirectDamage = rulesSet.player_rage_gain_OnDirectDamage;
            data_RuleSet.Player_RageGain_OnMemeKill = rulesSet.player_rage_gain_OnMemeKill;
            data_RuleSet.Player_NbDeckMax = rulesSet.player_nbDeck_Max;
            data_RuleSet.Player_Deck_NbCardMax = rulesSet.player_deck_maxNbCard;
            data_RuleSet.Player_Deck_NbCardInstanceMax = rulesSet.player_deck_nbCardInstanceMax;
            data_RuleSet.Player_Fatigue_Damage = rulesSet.player_fatigue_damage;
            data_RuleSet.Player_NbCard_PlayableInATurn = rulesSet.player_nbCard_playable;

            // All rule sets are kept in file order; nothing picks one of them here.
            GlobalDataSets.Add(data_RuleSet);
        }

        foreach (var extension in JSON_CardExtensions)
        {
            var dataExt = ScriptableObject.CreateInstance<Data_MemeExtension>();
            dataExt.name = extension.id + " - " + extension.name;
            dataExt.Id = extension.id;
            dataExt.Name = extension.name;
            Meme_Extensions.Add(dataExt);
        }

        foreach (var rarity in JSON_CardRarities)
        {
            var dataRarity = ScriptableObject.CreateInstance<Data_MemeRarity>();
            dataRarity.name = rarity.card_rarity_id + " - " + rarity.name;

            dataRarity.Id = rarity.card_rarity_id;
            dataRarity.Name = rarity.name;
            // The numeric id is cast straight to the enum, so id 3 becomes (e_MemeRarity)3. Ids
            // and enum values must stay aligned.
            dataRarity.Type = (e_MemeRarity)rarity.card_rarity_id;
            dataRarity.CraftCost = rarity.craft_cost;
            dataRarity.CraftCost_Brown = rarity.craft_cost_brown;
            Meme_Rarities.Add(dataRarity);
        }

        foreach (var type in JSON_CardTypes)
        {
            var dataType = ScriptableObject.CreateInstance<Data_MemeType>();
            dataType.name = type.card_type_id + " - " + type.name;
            dataType.Id = type.card_type_id;
            dataType.Name = type.name;
            // The same id-to-enum cast is used for types; the card loop later copies this Type
            // rather than the raw id.
            dataType.Type = (e_MemeType)type.card_type_id;
            Meme_Types.Add(dataType);
        }

        foreach (var meme in JSON_Cards)
        {
            var data_Meme = ScriptableObject.CreateInstance<Data_Meme>();
            data_Meme.name = meme.card_id + " - " + meme.name;
            data_Meme.isBaseSetCard = meme.isBaseSetCard;
            data_Meme.IsInTestDeck = meme.isInTestDeck;
            data_Meme.isPromoCard = meme.isPromoCard;
            
            data_Meme.Id = meme.card_id;
            // Left null when no extension has this id, since GetMemeExtension returns null on a
            // miss.
            data_Meme.Extension = GetMemeExtension(meme.card_extension);
            
            // An unknown type or rarity id leaves the card's field at its default instead of
            // throwing.
            var type = GetMemeType(meme.card_type);
            if (type != null)
                data_Meme.Type = type.Type;
            
            var rarity = GetMemeRarity(meme.card_rarity);
            if (rarity != null)
                data_Meme.Rarity = rarity.Type;
            
            data_Meme.Name = meme.name;
            data_Meme.Description = meme.description;
            // The status arrives as a string. int.Parse throws on text that is not an integer,
            // which stops PopulateData before isPopulateFinished is set.
            data_Meme.Status = (Data_Meme.e_Status)(int.Parse(meme.card_status));
            data_Meme.HP = meme.card_hp;
            data_Meme.ATK = meme.card_atk;
            data_Meme.IsBerserker = meme.is_berserker;
            data_Meme.HasSummoningSickness = meme.has_summoning_sickness;
            
            data_Meme.CannotDealDamageTo = meme.cannotDealDamageTo;
            data_Meme.CannotReceiveDamageFrom = meme.cannotReceiveDamageFrom;

            // A new list on each card, so effects never carry over from a previous card.
            data_Meme.Effects = new List<Data_Effect>();

            foreach (var eff in meme.Effects)
            {
                Data_Effect dataEffect = null;

                // Each case downcasts eff to the JSON subclass that LoadCards_FromCache created
                // for the same effectType. The two switches must keep matching pairs, or the cast
                // throws.
                switch (eff.effectType)
                {
                    case e_EffectType.SPAWN:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Spawn>();
                            // Example: an effect with order_index 2 gets the name "2 -
                            // Data_Effect_Spawn".
                            dataEffect.name = eff.order_index + " - Data_Effect_Spawn";

                            var data = (Data_Effect_Spawn)dataEffect;
                            // Integer codes from JSON are cast straight to the game enums, so the
                            // JSON values must match the enum numbering.
                            data.Spawn_Target = (e_TargetSelector)((JsonData_CardEffect_Spawn)eff).target;
                            data.Spawn_Target_Specific = ((JsonData_CardEffect_Spawn)eff).targetSpecific;
                            data.Spawn_Target_SlotPosition = (e_SlotOption)((JsonData_CardEffect_Spawn)eff).board_position;
                            data.Spawn_Quantity = ((JsonData_CardEffect_Spawn)eff).qty;
                        }
                        break;
                    case e_EffectType.REFRESH:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Refresh>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Refresh";

                            var data = (Data_Effect_Refresh)dataEffect;
                            data.Refresh_Target = (e_TargetSelector)((JsonData_CardEffect_Refresh)eff).target;
                            data.Refresh_Target_Specific = ((JsonData_CardEffect_Refresh)eff).targetSpecific;
                            data.Refresh_Quantity_Type = (e_Quantifier)((JsonData_CardEffect_Refresh)eff).qty_type;
                            data.Refresh_Quantity_Attack = ((JsonData_CardEffect_Refresh)eff).qty_atk;
                            data.Refresh_Quantity_Hp = ((JsonData_CardEffect_Refresh)eff).qty_hp;
                        }
                        break;
                    case e_EffectType.DEAL:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Deal>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Deal";

                            var data = (Data_Effect_Deal)dataEffect;
                            data.Deal_Target = (e_TargetSelector)((JsonData_CardEffect_Deal)eff).target;
                            data.Deal_Target_Specific = ((JsonData_CardEffect_Deal)eff).targetSpecific;
                            data.Deal_Quantity = ((JsonData_CardEffect_Deal)eff).qty;
                            data.Deal_Quantity_Type = (e_Quantifier)((JsonData_CardEffect_Deal)eff).qty_type;
                        }
                        break;
                    case e_EffectType.HEAL:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Heal>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Heal";

                            var data = (Data_Effect_Heal)dataEffect;
                            data.Heal_Target = (e_TargetSelector)((JsonData_CardEffect_Heal)eff).target;
                            data.Heal_Target_Specific = ((JsonData_CardEffect_Heal)eff).targetSpecific;
                            data.Heal_Quantity = ((JsonData_CardEffect_Heal)eff).qty;
                            data.Heal_Quantity_Type = (e_Quantifier)((JsonData_CardEffect_Heal)eff).qty_type;
                        }
                        break;
                    case e_EffectType.GIVE_RAGE:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_GiveRage>();
                            dataEffect.name = eff.order_index + " - Data_Effect_GiveRage";

                            var data = (Data_Effect_GiveRage)dataEffect;
                            data.GiveRage_Quantity_Type = (e_Quantifier)((JsonData_CardEffect_GiveRage)eff).qty_type;
                            data.GiveRage_Quantity = ((JsonData_CardEffect_GiveRage)eff).qty;
                        }
                        break;
                    case e_EffectType.DRAW:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Draw>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Draw";

                            var data = (Data_Effect_Draw)dataEffect;
                            data.Draw_Quantity = ((JsonData_CardEffect_Draw)eff).qty;
                        }
                        break;
                    case e_EffectType.PUT_MEME:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Put>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Put";

                            var data = (Data_Effect_Put)dataEffect;
                            data.Put_Target = (e_TargetSelector)((JsonData_CardEffect_PutCard)eff).card_selector;
                            data.Put_Target_Specific = ((JsonData_CardEffect_PutCard)eff).memeId;
                            data.Put_Quantity = ((JsonData_CardEffect_PutCard)eff).qty;
                            data.Put_From = (e_WhereFrom)((JsonData_CardEffect_PutCard)eff).get_from;
                            data.Owner_From = (e_Ownership)((JsonData_CardEffect_PutCard)eff).get_from_ownership;
                            data.Put_To = (e_WhereTo)((JsonData_CardEffect_PutCard)eff).put_into;
                            data.Owner_To = (e_Ownership)((JsonData_CardEffect_PutCard)eff).put_into_ownership;
                        }
                        break;
                    case e_EffectType.TRANSFORM_MEME:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Transform>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Transform";

                            var data = (Data_Effect_Transform)dataEffect;
                            data.Transform_Target = (e_TargetSelector)((JsonData_CardEffect_Transform)eff).target;
                            data.Transform_Target_Specific = ((JsonData_CardEffect_Transform)eff).targetSpecific;
                            data.Transform_Into_Target = (e_TargetSelector)((JsonData_CardEffect_Transform)eff).transform_into;
                            data.Transform_Into_Target_Specific = ((JsonData_CardEffect_Transform)eff).transformIntoId;
                            data.Transform_Into_GetFrom = (e_WhereFrom)((JsonData_CardEffect_Transform)eff).transfromIntoFrom;
                            data.Transform_Into_Target_Owner = (e_Ownership)((JsonData_CardEffect_Transform)eff).transformIntoOwnershipFilter;
                            data.Transform_Into_Version = (e_MemeVersion)((JsonData_CardEffect_Transform)eff).transform_version;
                            data.Transform_Into_Type = (e_MemeType)((JsonData_CardEffect_Transform)eff).transformIntoTypeFilter;
                            data.Transform_Into_Rarity = (e_MemeRarity)((JsonData_CardEffect_Transform)eff).transformIntoRarityFilter;
                        }
                        break;
                    case e_EffectType.DESTROY_MEME:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Destroy>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Destroy";

                            var data = (Data_Effect_Destroy)dataEffect;
                            data.Destroy_Target = (e_TargetSelector)((JsonData_CardEffect_Destroy)eff).target;
                            data.Destroy_Target_Specific = ((JsonData_CardEffect_Destroy)eff).targetSpecific;
                            data.Destroy_Quantity = ((JsonData_CardEffect_Destroy)eff).qty;
                        }
                        break;
                    case e_EffectType.DISCARD_MEME:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Discard>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Discard";

                            var data = (Data_Effect_Discard)dataEffect;
                            data.Discard_Option = (e_DiscardOptions)((JsonData_CardEffect_Discard)eff).discard_type;
                            data.Discard_Quantity = ((JsonData_CardEffect_Discard)eff).qty;
                        }
                        break;
                    case e_EffectType.SWAP:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect_Swap>();
                            dataEffect.name = eff.order_index + " - Data_Effect_Swap";

                            var data = (Data_Effect_Swap)dataEffect;
                            data.SwapOption = (e_SwapOptions)((JsonData_CardEffect_Swap)eff).swap_type;
                        }
                        break;
                    // Reached by the -1 type that LoadCards_FromCache gives unrecognised effects.
                    // Such an effect keeps only the common fields set below.
                    default:
                        {
                            dataEffect = ScriptableObject.CreateInstance<Data_Effect>();
                            dataEffect.name = eff.order_index + " - Data_Effect";
                        }
                        break;
                }

                // These fields belong to the base effect and are filled for every subclass,
                // including the default one.
                dataEffect.Order = eff.order_index;
                dataEffect.Type = eff.effectType;
                dataEffect.Filter_TargetType = (e_MemeType)eff.targetTypeFilter;
                dataEffect.Filter_TargetRarity = (e_MemeRarity)eff.targetRarityFilter;
                dataEffect.TargetOwnership = (e_Ownership)eff.target_ownership_filter;
                dataEffect.Multiplier_Type = (e_Multiplier)eff.multiplier_type;
                dataEffect.Multiplier_OwnershipTarget = (e_Ownership)eff.multiplier_ownership;
                dataEffect.Multiplier_SelectorTarget = (e_MultiplierSelector)eff.multiplier_target_selector;
                dataEffect.Multiplier_TargetId = eff.multiplierTargetSelectorId;
                dataEffect.Trigger_Type = (e_TriggerType)eff.trigger_type;
                dataEffect.Trigger_MemeType = (e_TriggerTarget)eff.trigger_meme_type;
                dataEffect.Trigger_TargetId = eff.triggerMemeSelectorId;
                dataEffect.Trigger_TargetOwnership = (e_Ownership)eff.trigger_meme_ownership;
                dataEffect.Trigger_Filter_TargetType = (e_MemeType)eff.triggerMemeTypeFilter;
                dataEffect.Trigger_Filter_TargetRarity = (e_MemeRarity)eff.triggerMemeRarityFilter;
                dataEffect.Condition_Type = (e_Condition)eff.condition_type;
                dataEffect.Condition_Operator = (e_ConditionOperator)eff.condition_operator;
                dataEffect.Condition_Ownership = (e_Ownership)eff.condition_ownership;
                dataEffect.Condition_Arg = eff.conditionArgument;

                data_Meme.Effects.Add(dataEffect);
            }

            // A duplicate card id makes the later card replace the earlier one instead of
            // throwing, as Dictionary.Add would.
            if (Memes.ContainsKey(data_Meme.Id))
                Memes[data_Meme.Id] = data_Meme;
            else
                Memes.Add(data_Meme.Id, data_Meme);
        }

        // Polled by callers; it becomes true only after every card has been built without an
        // exception.
        isPopulateFinished = true;
    }

    /// <summary>
    /// Only a Finished state without an HTTP error status counts as success. States not listed here
    /// also return false, so the caller goes on to read the response.
    /// </summary>
    public static bool RequestOrResponseContainsError(HTTPRequest request, HTTPResponse response)
    {
        // Only the states listed return true, and ConnectionTimedOut also re-runs Init.
        switch (request.State)
        {
            // The request finished; an HTTP error status (404, 500...) is an error too.
            case HTTPRequestStates.Finished:
                // Example: 200 or 304 gives false and the response is used; 404 or 500 gives true.
                return response.StatusCode >= 400;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.Log("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                return true;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.Log("Request Aborted!");
                return true;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.Log("Connection Timed Out!");
                // Re-reads the bindings and paths through Init; it does not retry the request or
                // clear data already loaded.
                DataManager.instance.ReInit();
                return true;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.Log("Processing the request Timed Out!");
                return true;
        }

        return false;
    }


    /// <summary>
    /// Linear search returning the first extension with this id, or null when there is none.
    /// GetMemeType and GetMemeRarity below follow the same rule for their lists.
    /// </summary>
    private Data_MemeExtension GetMemeExtension(int _extId)
    {
        for (int i = 0; i < Meme_Extensions.Count; i++)
        {
            if (Meme_Extensions[i].Id == _extId)
                return Meme_Extensions[i];
        }
        return null;
    }

    private Data_MemeType GetMemeType(int _typeId)
    {
        for (int i = 0; i < Meme_Types.Count; i++)
        {
            if (Meme_Types[i].Id == _typeId)
                return Meme_Types[i];
        }
        return null;
    }

    private Data_MemeRarity GetMemeRarity(int _rarityId)
    {
        for (int i = 0; i < Meme_Rarities.Count; i++)
        {
            if (Meme_Rarities[i].Id == _rarityId)
                return Meme_Rarities[i];
        }
        return null;
    }

    /// <summary>
    /// Output of PopulateData. These lists start empty and are only filled once the JSON lists are
    /// complete.
    /// </summary>
    [Header("TFCG Final Data")]
    [Space(20)]
    public List<Data_GlobalSet> GlobalDataSets = new List<Data_GlobalSet>();
    public List<Data_MemeExtension> Meme_Extensions = new List<Data_MemeExtension>();
    public List<Data_MemeType> Meme_Types = new List<Data_MemeType>();
    public List<Data_MemeRarity> Meme_Rarities = new List<Data_MemeRarity>();
    /// <summary>
    /// Keyed by card id, so a later card with the same id replaces the earlier one.
    /// </summary>
    public Dictionary<int, Data_Meme> Memes = new Dictionary<int, Data_Meme>();


    /// <summary>
    /// Intermediate results of the five loaders, filled before PopulateData reads them.
    /// </summary>
    [Space(20)]
    [Header("Json Data")]
    public List<JsonData_Card> JSON_Cards = new List<JsonData_Card>();
    public List<JsonData_RulesSet> JSON_RulesSet = new List<JsonData_RulesSet>();
    public List<JsonData_CardType> JSON_CardTypes = new List<JsonData_CardType>();
    public List<JsonData_CardRarityType> JSON_CardRarities = new List<JsonData_CardRarityType>();
    public List<JsonData_CardExtension> JSON_CardExtensions = new List<JsonData_CardExtension>();

    // ~ ~ ~  Json Cards

    string jsonCache_Cards_FullPath;
    /// <summary>
    /// Parses the card array in two passes per card. LitJson maps the element into JsonData_Card,
    /// then fields the mapping leaves unset (flags, damage restrictions, per-effect ids) are copied
    /// from the raw JsonData when they are not null. Each effect gets a JSON subclass chosen by its
    /// "type" string, and the effectType set here drives the switch in PopulateData.
    /// </summary>
    void LoadCards_FromCache()
    {
        string jsonTextAsString = string.Empty;

        if (Use_LocalEmbededJson)
        {
            jsonTextAsString = DataContentAsset.text;
        }
        else
        {
            // Reads the file FetchTfcqData pointed at, which ImportData may just have rewritten.
            jsonTextAsString = System.IO.File.ReadAllText(jsonCache_Cards_FullPath);
        }

        // 3 - Convert to valid Json doc with LitJson
        var jsonList = LitJson.JsonMapper.ToObject(jsonTextAsString);

        // 4 - Write Data
        for (int i = 0; i < jsonList.Count; i++)
        {
            // Populate a JsonData Class from Converted Json DOC
            var data_Card = LitJson.JsonMapper.ToObject<JsonData_Card>(jsonList[i].ToJson());

            // Fill in bool cause it's not working directly within LitJson
            if (jsonList[i]["is_base_set_card"] != null)
                data_Card.isBaseSetCard = (bool)jsonList[i]["is_base_set_card"];
            // Only a non-null value is copied, so an absent or null flag keeps the mapped default.
            if (jsonList[i]["is_in_test_deck"] != null)
                data_Card.isInTestDeck = (bool)jsonList[i]["is_in_test_deck"];
            if (jsonList[i]["is_promo_card"] != null)
                data_Card.isPromoCard = (bool)jsonList[i]["is_promo_card"];
            
            if (jsonList[i]["cannot_deal_damage_to"] != null)
                data_Card.cannotDealDamageTo = (int)jsonList[i]["cannot_deal_damage_to"];
            if (jsonList[i]["cannot_receive_damage_from"] != null)
                data_Card.cannotReceiveDamageFrom = (int)jsonList[i]["cannot_receive_damage_from"];

            // We have a list of effects we need to edit as well
            data_Card.Effects = new List<JsonData_CardEffect>();

            // Loop through this json file on the effect Card's List
            for (int j = 0; j < jsonList[i]["effects"].Count; j++)
            {
                // The string decides both the subclass to map into and the effectType value. A
                // name not listed falls to the default case.
                string effectTypeName = (string)jsonList[i]["effects"][j]["type"];

                JsonData_CardEffect cardEffect = null;

                switch (effectTypeName)
                {
                    case "SpawnEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Spawn>(jsonList[i]["effects"][j].ToJson());
                            // Set by hand because PopulateData switches on this value and
                            // downcasts by it.
                            cardEffect.effectType = e_EffectType.SPAWN;

                            // The id fields are copied from the raw data after mapping, and only
                            // when present, just like the flags above.
                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Spawn)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];
                        }
                        break;
                    case "RefreshMemeStatEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Refresh>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.REFRESH;

                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Refresh)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];
                        }
                        break;
                    case "DealDamageEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Deal>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.DEAL;

                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Deal)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];
                        }
                        break;
                    case "HealCharacterEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Heal>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.HEAL;

                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Heal)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];
                        }
                        break;
                    case "GiveRageEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_GiveRage>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.GIVE_RAGE;
                        }
                        break;
                    case "DrawCardEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Draw>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.DRAW;
                        }
                        break;
                    case "PutCardEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_PutCard>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.PUT_MEME;
                            
                            // Put effects carry their target card id under "meme_id", not
                            // "target_specific".
                            if (jsonList[i]["effects"][j]["meme_id"] != null)
                                ((JsonData_CardEffect_PutCard)cardEffect).memeId = (int)jsonList[i]["effects"][j]["meme_id"];
                        }
                        break;
                    case "TransformCardEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Transform>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.TRANSFORM_MEME;

                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Transform)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];

                            // Each optional transform field is checked separately, so any subset
                            // of them may be present in the JSON.
                            if (jsonList[i]["effects"][j]["transform_into_id"] != null)
                                ((JsonData_CardEffect_Transform)cardEffect).transformIntoId = (int)jsonList[i]["effects"][j]["transform_into_id"];

                            if (jsonList[i]["effects"][j]["transform_into_type_filter"] != null)
                                ((JsonData_CardEffect_Transform)cardEffect).transformIntoTypeFilter = (int)jsonList[i]["effects"][j]["transform_into_type_filter"];

                            if (jsonList[i]["effects"][j]["transform_into_rarity_filter"] != null)
                                ((JsonData_CardEffect_Transform)cardEffect).transformIntoRarityFilter = (int)jsonList[i]["effects"][j]["transform_into_rarity_filter"];

                            if (jsonList[i]["effects"][j]["transform_into_ownership_filter"] != null)
                                ((JsonData_CardEffect_Transform)cardEffect).transformIntoOwnershipFilter = (int)jsonList[i]["effects"][j]["transform_into_ownership_filter"];
                        }
                        break;
                    case "DestroyMemeEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Destroy>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.DESTROY_MEME;

                            if (jsonList[i]["effects"][j]["target_specific"] != null)
                                ((JsonData_CardEffect_Destroy)cardEffect).targetSpecific = (int)jsonList[i]["effects"][j]["target_specific"];
                        }
                        break;
                    case "DiscardMemeEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Discard>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.DISCARD_MEME;
                        }
                        break;
                    case "SwapEffect":
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect_Swap>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = e_EffectType.SWAP;
                        }
                        break;
                    // An unrecognised type gets a plain effect whose type is none of the known ones,
                    // which PopulateData keeps as a plain Data_Effect.
                    default:
                        {
                            cardEffect = LitJson.JsonMapper.ToObject<JsonData_CardEffect>(jsonList[i]["effects"][j].ToJson());
                            cardEffect.effectType = (e_EffectType)(-1);
                        }
                        break;
                }

                // We read through each base of the current effect to fill in the potential missing data with unparsable LitJSON
                if (jsonList[i]["effects"][j]["target_type_filter"] != null)
                    cardEffect.targetTypeFilter = (int)jsonList[i]["effects"][j]["target_type_filter"];

                // These common fields are patched for every effect, including the default one,
                // after the type-specific ones.
                if (jsonList[i]["effects"][j]["target_rarity_filter"] != null)
                    cardEffect.targetRarityFilter = (int)jsonList[i]["effects"][j]["target_rarity_filter"];

                if (jsonList[i]["effects"][j]["multiplier_target_selector_id"] != null)
                    cardEffect.multiplierTargetSelectorId = (int)jsonList[i]["effects"][j]["multiplier_target_selector_id"];

                if (jsonList[i]["effects"][j]["trigger_meme_selector_id"] != null)
                    cardEffect.triggerMemeSelectorId = (int)jsonList[i]["effects"][j]["trigger_meme_selector_id"];

                if (jsonList[i]["effects"][j]["trigger_meme_type_filter"] != null)
                    cardEffect.triggerMemeTypeFilter = (int)jsonList[i]["effects"][j]["trigger_meme_type_filter"];

                if (jsonList[i]["effects"][j]["trigger_meme_rarity_filter"] != null)
                    cardEffect.triggerMemeRarityFilter = (int)jsonList[i]["effects"][j]["trigger_meme_rarity_filter"];

                if (jsonList[i]["effects"][j]["condition_argument"] != null)
                    cardEffect.conditionArgument = (int)jsonList[i]["effects"][j]["condition_argument"];

                // Effects keep their JSON order; PopulateData copies order_index into Order but
                // does not sort.
                data_Card.Effects.Add(cardEffect);
            }

            JSON_Cards.Add(data_Card);
        }


        // Counted only after the whole file has parsed, so an exception part way through leaves
        // the counter short and WaitForData keeps waiting.
        loadingData_Step++;
    }

    // ~ ~ ~ Json Rules

    string jsonCache_RuleSet_FullPath;
    /// <summary>
    /// Maps each array element straight into JsonData_RulesSet, appends it and counts one step.
    /// </summary>
    void LoadRules_FromCache()
    {
        string jsonTextAsString = string.Empty;

        if (Use_LocalEmbededJson)
        {
            jsonTextAsString = DataSetAsset.text;
        }
        else
        {
            jsonTextAsString = System.IO.File.ReadAllText(jsonCache_RuleSet_FullPath);
        }

        var jsonList = LitJson.JsonMapper.ToObject(jsonTextAsString);

        for (int i = 0; i < jsonList.Count; i++)
        {
            var data_RuleSet = LitJson.JsonMapper.ToObject<JsonData_RulesSet>(jsonList[i].ToJson());

            // No specific manipulation needed here
            JSON_RulesSet.Add(data_RuleSet);
        }

        loadingData_Step++;
    }

    // ~ ~ ~ Json CardTypes

    string jsonCache_CardTypes_FullPath;
    /// <summary>
    /// Maps each element to JsonData_CardType and also stores the id cast to e_MemeType, for
    /// example id 2 becomes (e_MemeType)2.
    /// </summary>
    void LoadCardTypes_FromCache()
    {
        string jsonTextAsString = string.Empty;

        if (Use_LocalEmbededJson)
        {
            jsonTextAsString = DataTypesAsset.text;
        }
        else
        {
            jsonTextAsString = System.IO.File.ReadAllText(jsonCache_CardTypes_FullPath);
        }

        var jsonList = LitJson.JsonMapper.ToObject(jsonTextAsString);

        for (int i = 0; i < jsonList.Count; i++)
        {
            var data_CardType = LitJson.JsonMapper.ToObject<JsonData_CardType>(jsonList[i].ToJson());

            data_CardType.CardType = (e_MemeType)data_CardType.card_type_id;

            JSON_CardTypes.Add(data_CardType);
        }

        loadingData_Step++;
    }

    // ~ ~ ~ Json CardRarities

    string jsonCache_CardRarities_FullPath;
    /// <summary>
    /// Same pattern as card types, storing the rarity id cast to e_MemeRarity.
    /// </summary>
    void LoadCardRarities_FromCache()
    {
        string jsonTextAsString = string.Empty;

        if (Use_LocalEmbededJson)
        {
            jsonTextAsString = DataRarAsset.text;
        }
        else
        {
            jsonTextAsString = System.IO.File.ReadAllText(jsonCache_CardRarities_FullPath);
        }
        
        var jsonList = LitJson.JsonMapper.ToObject(jsonTextAsString);

        for (int i = 0; i < jsonList.Count; i++)
        {
            var data_CardRarity = LitJson.JsonMapper.ToObject<JsonData_CardRarityType>(jsonList[i].ToJson());

            data_CardRarity.RarityType = (e_MemeRarity)data_CardRarity.card_rarity_id;

            JSON_CardRarities.Add(data_CardRarity);
        }

        loadingData_Step++;
    }

    // ~ ~ ~ Json CardExtensions

    string jsonCache_CardExtensions_FullPath;
    /// <summary>
    /// Maps each extension element unchanged, appends it and counts one step.
    /// </summary>
    void LoadCardExtensions_FromCache()
    {
        string jsonTextAsString = string.Empty;

        if (Use_LocalEmbededJson)
        {
            jsonTextAsString = DataExtAsset.text;
        }
        else
        {
            jsonTextAsString = System.IO.File.ReadAllText(jsonCache_CardExtensions_FullPath);
        }
        
        var jsonList = LitJson.JsonMapper.ToObject(jsonTextAsString);

        for (int i = 0; i < jsonList.Count; i++)
        {
            var data_CardExtension = LitJson.JsonMapper.ToObject<JsonData_CardExtension>(jsonList[i].ToJson());

            // No specific manipulation needed here
            JSON_CardExtensions.Add(data_CardExtension);
        }

        loadingData_Step++;
    }


    /// <summary>
    /// Set only in Init, and only when a DataLoader binding exists; it stays false otherwise.
    /// ImportData calls dataLoader.IsInProd() itself instead of reading this field.
    /// </summary>
    private bool isInProd;
    public bool UseAssetBundle { get { return isInProd; } }
    /// <summary>
    /// SavePath from the saving binding; FetchTfcqData joins it with the cache file names.
    /// </summary>
    private string data_rootPath;
    private Root.Settings.Saving saving;
    private DataLoader dataLoader;
    private ProfileService profileService;

    /// <summary>
    /// Fetched only in production; it stays null otherwise.
    /// </summary>
    private TFCG_BundleManager tfcg_bundleManager;

    /// <summary>
    /// Binding happens in Awake so that dataLoader and data_rootPath are ready before FetchTfcqData
    /// is started.
    /// </summary>
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Public entry used by RequestOrResponseContainsError after a connection timeout; it reruns
    /// the same binding steps.
    /// </summary>
    public void ReInit()
    {
        Init();
    }

    /// <summary>
    /// Runs the base singleton setup, then reads the bindings. When this object is not the
    /// singleton's instance, it returns before touching any of them.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        if (instance != this)
            return;

		saving = RootBinding.Save;
        dataLoader = RootBinding.DataLoading;

        if (dataLoader != null)
            isInProd = dataLoader.IsInProd();

        if (isInProd)
            tfcg_bundleManager = TFCG_BundleManager.Instance;

        // Read without a null check on saving, so the Save binding must exist for this object.
        data_rootPath = saving.SavePath;
    }
    

    /// <summary>
    /// Copies every card into a new list on each call and indexes it with a value drawn between
    /// zero and the card count.
    /// </summary>
    public Data_Meme GetRandomCard()
    {
        return Memes.Values.ToList<Data_Meme>()[RandomProvider.Range(0, Memes.Values.Count)];
    }

    /// <summary>
    /// Shared progress counter: each of the five loaders adds one. Nothing here resets it, so after
    /// the first full load it stays at five or more and WaitForData returns at once.
    /// </summary>
    public int loadingData_Step;

    /// <summary>
    /// Set only at the end of PopulateData and never cleared here.
    /// </summary>
    public bool isPopulateFinished = false;
}
