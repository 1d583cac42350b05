/*
 * Adds extra character skins to the game as a BepInEx plugin. Start loads an asset bundle embedded
 * in the assembly, registers a callback for when the body catalog becomes available, hooks
 * Language.LoadStrings to add the skins' display names, and puts the game's HGStandard shader on
 * the bundled materials. When the body catalog is ready, each skin builder finds a body prefab and
 * reaches its ModelSkinController through the ModelLocator. It then fills a new SkinDef and
 * SkinDefParams from bundle assets and named renderers, and appends the skin to the controller's
 * skins array. The Throw helpers and TryCatchThrow tag each failure with a field label and an
 * element index, so the catch blocks can log which part of a skin failed.
 */
using BepInEx;
using BepInEx.Logging;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;


namespace SmoreSkins
{
    /// <summary>
    /// SmoreSkins Plugin
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class SmoreSkinsPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Identifier given to BepInEx through the BepInPlugin attribute. BepInEx also names this
        /// plugin's config file after it, so changing it moves users to a fresh config file where
        /// every skin is back at its default of enabled.
        /// </summary>
        public const string PluginGUID = "com.Valbenix.SmoreSkins";

        /// <summary>
        /// Display name given to the BepInPlugin attribute; nothing else in this class reads it.
        /// </summary>
        public const string PluginName = "SmoreSkins";

        /// <summary>
        /// Version string given to the BepInPlugin attribute; the code here never compares or
        /// parses it.
        /// </summary>
        public const string PluginVersion = "1.3.1";



        /// <summary>
        /// Plugin instance
        /// </summary>
        internal static SmoreSkinsPlugin Instance { get; private set; }

        /// <summary>
        /// Logger instance
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;
        /// <summary>
        /// Bundle read from the embedded resource in Start and null until then. Every icon and
        /// material the skin builders and ReplaceShaders load comes from it, so Start must fill it
        /// before either of them runs.
        /// </summary>
        private static AssetBundle assetBundle;

        /// <summary>
        /// Collects each material whose shader LoadMaterialsWithReplacedShader has set, in the
        /// order the paths were passed in. Entries are only ever appended, never removed.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();



        /// <summary>
        /// Plugin constructor
        /// </summary>
        public SmoreSkinsPlugin() { }



        /// <summary>
        /// Runs the setup in a fixed order. Instance is set first because InstanceLogger and the
        /// Config.Bind calls in the skin builders read it. The bundle is loaded next because the
        /// shader swap and every skin builder read assetBundle. Then the body-catalog callback and
        /// the Language.LoadStrings hook are registered. The shader swap runs last, so if it throws
        /// on a missing material, the earlier registrations are already in place.
        /// </summary>
        private void Start()
        {
            // Instance
            Instance = this;



            // Load assets
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SmoreSkins.smxrezsmoreskins"))
            {
                // LoadFromStream reads the bundle synchronously from the manifest resource stream
                // and returns the AssetBundle that every later LoadAsset call in this class goes
                // through.
                assetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
            }



            // Body Catalog init
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);



            // Language
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), new Action<Action<Language>, Language>(LanguageLoadStrings));



            // Replace HG shaders
            ReplaceShaders();
        }



        /// <summary>
        /// Hands every bundled material that needs the game's HGStandard shader to
        /// LoadMaterialsWithReplacedShader in a single call, so the shader is loaded from
        /// Addressables once for all of them.
        /// </summary>
        private static void ReplaceShaders()
        {
            // Fifteen material paths share one shader, and the skin builders later load these same
            // paths for their renderer infos. Cracked.blend and Watermelon.blend, used by the
            // Cracked Commando and Melon Loader skins, are not in this list, so their shaders stay
            // as stored in the bundle. Add any new bundled material here if it should draw with
            // the game shader.
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader", "Assets/Resources/SmoreSkins/MatCommando.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatHunt.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatInvertBandit2.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatInvertBanditCoat.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatInvertShotgun.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatToolBotGraphite.mat",
                                                                                   "Assets/Resources/SmoreSkins/matPSGToolbot.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatToolBotSlateLeaf.mat",
                                                                                   "Assets/Resources/SmoreSkins/matToolBotSmore.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatEngi.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatMage.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatLoaderMec.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatDying.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatDyingSword.mat",
                                                                                   "Assets/Resources/SmoreSkins/MatEngiTurret.mat");
        }

        /// <summary>
        /// Loads the shader at shaderPath once and assigns it to each listed bundle material,
        /// recording each material in materialsWithRoRShader. The params array accepts any number
        /// of paths; with none, only the shader load happens.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks the calling thread until the Addressables load finishes,
            // turning the asynchronous handle into the Shader itself; the key is the game's
            // addressable path for that shader.
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();

            // Paths are processed in the order given, so materialsWithRoRShader ends up in the
            // same order as the argument list.
            foreach (string materialPath in materialPaths)
            {
                // LoadAsset returns null when the bundle has no material at this path. The shader
                // assignment on the next line then throws, and because nothing here catches it,
                // the exception leaves ReplaceShaders and Start, and the remaining paths are not
                // processed.
                Material material = assetBundle.LoadAsset<Material>(materialPath);

                // Sets the shader on the material object loaded from the bundle, so renderers
                // later given this material draw with HGStandard.
                material.shader = shader;

                // The list does not check for duplicates, so a path passed twice adds its material
                // twice.
                materialsWithRoRShader.Add(material);
            }
        }



        /// <summary>
        /// Detour body for Language.LoadStrings, registered in Start through HookEndpointManager.
        /// orig is the game's own LoadStrings and self is the Language being loaded. It runs for
        /// each Language whose strings load and writes the same English names into each one.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The game's load runs first, so the tokens set below are written on top of whatever
            // orig put in place for the same keys.
            orig(self);



            // Each token here must match, character for character, the nameToken that a skin
            // builder assigns; this one is read by the Cracked Commando skin.
            self.SetStringByToken("VALBENIX_SKIN_COMMANDOCRACKEDDEF_NAME", "Cracked");

            self.SetStringByToken("VALBENIX_SKIN_COMMANDOOCEANICDEF_NAME", "Oceanic");

            // Matches the nameToken set in AddHuntressBodyHuntressVoidtouchedDefSkin, the only
            // Huntress skin added here.
            self.SetStringByToken("VALBENIX_SKIN_HUNTRESSVOIDTOUCHEDDEF_NAME", "Voidtouched");

            self.SetStringByToken("VALBENIX_SKIN_BANDITENLIGHTENEDDEF_NAME", "Enlightened");

            // This token and the Slateleaf one leave out the DEF suffix the others carry, matching
            // the nameTokens set in the Graphite and Slateleaf builders exactly.
            self.SetStringByToken("VALBENIX_SKIN_MULTGRAPHITE_NAME", "Graphite");

            // The display text may differ from the short internal name: the skin object is named
            // MulTPSGDef, while players see the long form given here.
            self.SetStringByToken("VALBENIX_SKIN_MULTPSGDEF_NAME", "Personal Shield Generator");

            self.SetStringByToken("VALBENIX_SKIN_MULTSLATELEAF_NAME", "Slateleaf");

            self.SetStringByToken("VALBENIX_SKIN_MULTSMOREDEF_NAME", "Smore");

            self.SetStringByToken("VALBENIX_SKIN_ARTIFICERMINTEDDEF_NAME", "Minted");

            self.SetStringByToken("VALBENIX_SKIN_LOADERMELONDEF_NAME", "Melon");

            self.SetStringByToken("VALBENIX_SKIN_MERCENARYDYINGSTARDEF_NAME", "Dying Star");

            // The two turret tokens name the skins added to EngiTurretBody and
            // EngiWalkerTurretBody, which the Molten Engineer skin hands to its turrets through
            // minion skin replacements.
            self.SetStringByToken("VALBENIX_SKIN_ENGINEERMOLTENTURRETDEF_NAME", "Turret");

            self.SetStringByToken("VALBENIX_SKIN_ENGINEERMOLTENTURRETWALKERDEF_NAME", "TurretWalker");

            self.SetStringByToken("VALBENIX_SKIN_ENGINEERMOLTENDEF_NAME", "Molten");
        }



        /// <summary>
        /// Callback passed to BodyCatalog.availability in Start, because body prefabs are looked up
        /// by name through the catalog. Each adder logs failures inside its own try block, so one
        /// skin failing does not stop the next call. Each call that succeeds grows one controller's
        /// skins array by one.
        /// </summary>
        private static void BodyCatalogInit()
        {
            // The two Commando skins are appended in call order, so Cracked lands before Oceanic
            // in the Commando skin list when both are enabled.
            AddCommandoBodyCommandoCrackedDefSkin();

            AddCommandoBodyCommandoOceanicDefSkin();



            // Huntress, Bandit, Mage, Loader and Mercenary each get a single skin, so their order
            // among themselves only changes log order.
            AddHuntressBodyHuntressVoidtouchedDefSkin();



            AddBandit2BodyBanditEnlightenedDefSkin();



            // The four Toolbot skins are appended in this order: Graphite, PSG, Slateleaf, Smore.
            // Each builder reads the controller's current array, so index 0 stays the first
            // existing skin while the array grows. For example, 2 existing skins become 6, with
            // the new ones at indices 2 to 5.
            AddToolbotBodyMulTGraphiteSkin();

            AddToolbotBodyMulTPSGDefSkin();

            AddToolbotBodyMulTSlateleafSkin();

            AddToolbotBodyMulTSmoreDefSkin();



            AddMageBodyArtificerMintedDefSkin();



            AddLoaderBodyLoaderMelonDefSkin();



            AddMercBodyMercenaryDyingstarDefSkin();



            // Both turret skins are added before the Engineer skin, because
            // AddEngiBodyEngineerMoltenDefSkin looks them up by name through SkinCatalog for its
            // minion skin replacements, and a missing one fails that whole field. The turret
            // builders read no config entry, so they run even when EngineerMoltenDef is disabled.
            AddEngiTurretBodyEngineerMoltenTurretDefSkin();

            AddEngiWalkerTurretBodyEngineerMoltenTurretWalkerDefSkin();

            AddEngiBodyEngineerMoltenDefSkin();
        }

        /// <summary>
        /// Builds the Cracked Commando skin and appends it to CommandoBody's ModelSkinController.
        /// The steps run in this order: config gate, prefab lookup, component checks, renderer
        /// collection, SkinDef and params creation, filling each field through TryCatchThrow, and
        /// only then the append. Any exception before the append therefore leaves the controller's
        /// skins array untouched. A missing prefab or component is logged as a warning and returns;
        /// field failures reach the FieldException catch, and anything else reaches the general
        /// catch.
        /// </summary>
        private static void AddCommandoBodyCommandoCrackedDefSkin()
        {
            // Bind creates or reads the boolean Enabled entry under section CommandoCrackedDef,
            // with a default of true. When a user sets it to false, the method returns before
            // touching the body.
            if (!Instance.Config.Bind("CommandoCrackedDef", "Enabled", true).Value)
                return;



            // bodyName and skinName are kept in locals because every log message in the try and
            // catch blocks uses them; skinName also becomes the SkinDef's object name.
            string bodyName = "CommandoBody";

            string skinName = "CommandoCrackedDef";

            try
            {
                // FindBodyPrefab matches the exact body name; a missing prefab tests false under
                // Unity's bool conversion in the check below.
                GameObject commandoBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!commandoBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                // The ModelLocator on the body prefab leads to the separate model object, and the
                // skin is attached to that model rather than to the body.
                ModelLocator commandoBodyModelLocator = commandoBody.GetComponent<ModelLocator>();

                if (!commandoBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                // If modelTransform is null, reading gameObject throws, and the general catch at
                // the end of the method logs it under this skin.
                GameObject commandoModel = commandoBodyModelLocator.modelTransform.gameObject;

                ModelSkinController commandoModelSkinController = commandoModel ? commandoModel.GetComponent<ModelSkinController>() : null;

                if (!commandoModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                // Passing true includes inactive children, so renderers on disabled sub-objects
                // can still be matched by name in the renderer infos below.
                Renderer[] commandoRenderers = commandoModel.GetComponentsInChildren<Renderer>(true);

                Light[] commandoLights = commandoModel.GetComponentsInChildren<Light>(true);



                // CreateInstance makes a new SkinDef at runtime instead of loading one from the
                // bundle; every field it needs is assigned below.
                var commandoCrackedDef = ScriptableObject.CreateInstance<SkinDef>();

                var commandoCrackedDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                // The params object is linked before any field is filled, so the lambdas below
                // write into the same SkinDefParams that the SkinDef carries.
                commandoCrackedDef.skinDefParams = commandoCrackedDefParams;



                // Each TryCatchThrow label names the field for the log: a failure inside the
                // lambda surfaces as a FieldException whose message is that label, here "Icon".
                // LoadAsset returns null for a missing sprite instead of throwing, so a wrong icon
                // path leaves the icon null and never reaches the catch.
                TryCatchThrow("Icon", () => commandoCrackedDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/CommandoCrackedDefIcon.png"));



                // Setting name to skinName gives the SkinDef an object name matching its config
                // section and log text; name-based lookups such as SkinCatalog searches compare
                // against it.
                commandoCrackedDef.name = skinName;

                // Must equal a key written in LanguageLoadStrings, since the displayed skin name
                // is looked up through this token.
                commandoCrackedDef.nameToken = "VALBENIX_SKIN_COMMANDOCRACKEDDEF_NAME";

                // rootObject is the model found through the ModelLocator, the same object that
                // owns the ModelSkinController and the renderers collected above.
                commandoCrackedDef.rootObject = commandoModel;



                // Base Skins reads skins[0] before this method appends the new skin, so it takes
                // the controller's first existing skin. If the array is null or empty,
                // ThrowIfOutOfBounds raises an ElementException with index 0. TryCatchThrow wraps
                // it, and the catch logs "Field causing issue: Base Skins, element: 0".
                TryCatchThrow("Base Skins", () => commandoCrackedDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", commandoModelSkinController.skins, 0),
                });

                // Assigning null runs through TryCatchThrow like the other fields and leaves the
                // skin with no unlockable attached.
                TryCatchThrow("Unlockable Name", () => commandoCrackedDef.unlockableDef = null);

                // Array.Empty returns a shared zero-length array, so this field and the empty ones
                // below hold no entries without allocating a new array each time.
                TryCatchThrow("Game Object Activations", () => commandoCrackedDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Each RendererInfo pairs a bundled material with a renderer found by exact name
                // in commandoRenderers; if two renderers share a name, FirstOrDefault takes the
                // first. The first argument to ThrowIfNull is the entry's position in this array,
                // so a missing GunMesh is logged as element 2 under "Renderer Infos", and the
                // whole field fails together.
                TryCatchThrow("Renderer Infos", () => commandoCrackedDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        // The same path is loaded for all three renderers, so the body and both
                        // gun meshes share one material; a LoadAsset miss here leaves
                        // defaultMaterial null without throwing.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/Cracked.blend"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"CommandoMesh\"", commandoRenderers.FirstOrDefault(r => r.name == "CommandoMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/Cracked.blend"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"GunMesh.001\"", commandoRenderers.FirstOrDefault(r => r.name == "GunMesh.001"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/Cracked.blend"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(2, "There is no renderer with the name \"GunMesh\"", commandoRenderers.FirstOrDefault(r => r.name == "GunMesh")),
                    },
                });

                // Mesh, light, minion and projectile ghost replacements are all left empty, so
                // apart from the icon and renderer infos this skin's params carry no replacements.
                TryCatchThrow("Mesh Replacements", () => commandoCrackedDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => commandoCrackedDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => commandoCrackedDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => commandoCrackedDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Array.Resize allocates a longer array, copies the existing skins into it and
                // writes it back to the field through ref. With 3 existing skins, the new length
                // is 4.
                Array.Resize(ref commandoModelSkinController.skins, commandoModelSkinController.skins.Length + 1);

                // The new skin goes into the last slot, index Length - 1, which is 3 in that
                // example; the earlier skins keep their indices.
                commandoModelSkinController.skins[commandoModelSkinController.skins.Length - 1] = commandoCrackedDef;
            }
            catch (FieldException e)
            {
                // A FieldException whose inner exception is an ElementException came from one of
                // the Throw helpers, so its Index and message are logged as well; the pattern
                // match binds it to re.
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    // e.Message is the TryCatchThrow label and re.Index is the element position
                    // passed to the helper, so this logs a line such as "Field causing issue:
                    // Renderer Infos, element: 1".
                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    // The helper's own message names what was missing, for example which renderer
                    // name found no match.
                    InstanceLogger.LogWarning(re.Message);

                    // LogError receives the exception object, whose text includes its type,
                    // message and stack trace.
                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    // Any other inner exception, such as a NullReferenceException thrown inside a
                    // lambda, carries no element index, so only the field label is logged before
                    // the exception.
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                // Reached for failures outside any TryCatchThrow call, for example reading
                // gameObject through a null modelTransform; these carry no field label.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Oceanic Commando skin with the same sequence as the Cracked one, but with its
        /// own config section, icon and token, and with MatCommando.mat on all three renderers.
        /// </summary>
        private static void AddCommandoBodyCommandoOceanicDefSkin()
        {
            // A separate config entry, so Oceanic and Cracked can be turned off independently of
            // each other.
            if (!Instance.Config.Bind("CommandoOceanicDef", "Enabled", true).Value)
                return;



            string bodyName = "CommandoBody";

            string skinName = "CommandoOceanicDef";

            try
            {
                GameObject commandoBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!commandoBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator commandoBodyModelLocator = commandoBody.GetComponent<ModelLocator>();

                if (!commandoBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject commandoModel = commandoBodyModelLocator.modelTransform.gameObject;

                ModelSkinController commandoModelSkinController = commandoModel ? commandoModel.GetComponent<ModelSkinController>() : null;

                if (!commandoModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] commandoRenderers = commandoModel.GetComponentsInChildren<Renderer>(true);

                Light[] commandoLights = commandoModel.GetComponentsInChildren<Light>(true);



                var commandoOceanicDef = ScriptableObject.CreateInstance<SkinDef>();

                var commandoOceanicDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                commandoOceanicDef.skinDefParams = commandoOceanicDefParams;



                TryCatchThrow("Icon", () => commandoOceanicDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/CommandoOceanicDefIcon.png"));



                commandoOceanicDef.name = skinName;

                commandoOceanicDef.nameToken = "VALBENIX_SKIN_COMMANDOOCEANICDEF_NAME";

                commandoOceanicDef.rootObject = commandoModel;



                // If Cracked has already been appended, it sits at the end of the array; skins[0]
                // is unchanged, so both added Commando skins use the same base skin.
                TryCatchThrow("Base Skins", () => commandoOceanicDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", commandoModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => commandoOceanicDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => commandoOceanicDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // The renderer names match the Cracked skin's (CommandoMesh, GunMesh.001 and
                // GunMesh) at elements 0, 1 and 2. Each gets MatCommando.mat, one of the materials
                // ReplaceShaders set the game shader on.
                TryCatchThrow("Renderer Infos", () => commandoOceanicDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatCommando.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"CommandoMesh\"", commandoRenderers.FirstOrDefault(r => r.name == "CommandoMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatCommando.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"GunMesh.001\"", commandoRenderers.FirstOrDefault(r => r.name == "GunMesh.001"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatCommando.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(2, "There is no renderer with the name \"GunMesh\"", commandoRenderers.FirstOrDefault(r => r.name == "GunMesh")),
                    },
                });

                TryCatchThrow("Mesh Replacements", () => commandoOceanicDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => commandoOceanicDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => commandoOceanicDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => commandoOceanicDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // The array grows once per enabled Commando skin. For example, 3 existing skins
                // become 4 after Cracked and 5 after Oceanic, which then sits at index 4; with
                // Cracked disabled, Oceanic takes index 3.
                Array.Resize(ref commandoModelSkinController.skins, commandoModelSkinController.skins.Length + 1);

                commandoModelSkinController.skins[commandoModelSkinController.skins.Length - 1] = commandoOceanicDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Voidtouched skin for HuntressBody, gated by the HuntressVoidtouchedDef entry,
        /// with MatHunt.mat on the body, scarf and bow renderers.
        /// </summary>
        private static void AddHuntressBodyHuntressVoidtouchedDefSkin()
        {
            if (!Instance.Config.Bind("HuntressVoidtouchedDef", "Enabled", true).Value)
                return;



            string bodyName = "HuntressBody";

            string skinName = "HuntressVoidtouchedDef";

            try
            {
                GameObject huntressBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!huntressBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator huntressBodyModelLocator = huntressBody.GetComponent<ModelLocator>();

                if (!huntressBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject huntressModel = huntressBodyModelLocator.modelTransform.gameObject;

                ModelSkinController huntressModelSkinController = huntressModel ? huntressModel.GetComponent<ModelSkinController>() : null;

                if (!huntressModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                // The scarf and bow renderers matched below are searched in this same array, which
                // includes inactive child objects of the Huntress model.
                Renderer[] huntressRenderers = huntressModel.GetComponentsInChildren<Renderer>(true);

                Light[] huntressLights = huntressModel.GetComponentsInChildren<Light>(true);



                var huntressVoidtouchedDef = ScriptableObject.CreateInstance<SkinDef>();

                var huntressVoidtouchedDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                huntressVoidtouchedDef.skinDefParams = huntressVoidtouchedDefParams;



                TryCatchThrow("Icon", () => huntressVoidtouchedDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/HuntressVoidtouchedDefIcon.png"));



                huntressVoidtouchedDef.name = skinName;

                huntressVoidtouchedDef.nameToken = "VALBENIX_SKIN_HUNTRESSVOIDTOUCHEDDEF_NAME";

                huntressVoidtouchedDef.rootObject = huntressModel;



                // Reads the Huntress controller's first existing skin as the base; an empty skins
                // array stops the build here, before anything is appended.
                TryCatchThrow("Base Skins", () => huntressVoidtouchedDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", huntressModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => huntressVoidtouchedDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => huntressVoidtouchedDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Three entries: HuntressMesh at element 0, HuntressScarfMesh at 1 and BowMesh at
                // 2. A missing scarf renderer is therefore reported as element 1.
                TryCatchThrow("Renderer Infos", () => huntressVoidtouchedDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatHunt.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"HuntressMesh\"", huntressRenderers.FirstOrDefault(r => r.name == "HuntressMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatHunt.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"HuntressScarfMesh\"", huntressRenderers.FirstOrDefault(r => r.name == "HuntressScarfMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatHunt.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(2, "There is no renderer with the name \"BowMesh\"", huntressRenderers.FirstOrDefault(r => r.name == "BowMesh")),
                    },
                });

                TryCatchThrow("Mesh Replacements", () => huntressVoidtouchedDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => huntressVoidtouchedDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => huntressVoidtouchedDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => huntressVoidtouchedDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended as the last Huntress skin; with 2 existing skins it lands at index 2.
                Array.Resize(ref huntressModelSkinController.skins, huntressModelSkinController.skins.Length + 1);

                huntressModelSkinController.skins[huntressModelSkinController.skins.Length - 1] = huntressVoidtouchedDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Enlightened skin for Bandit2Body. It has seven renderer infos, the most of
        /// any skin here, and mixes three bundled materials across them.
        /// </summary>
        private static void AddBandit2BodyBanditEnlightenedDefSkin()
        {
            // The config section is BanditEnlightenedDef, although the body it changes is named
            // Bandit2Body.
            if (!Instance.Config.Bind("BanditEnlightenedDef", "Enabled", true).Value)
                return;



            // The body is looked up as Bandit2Body, while the skin name and token use
            // BanditEnlightenedDef; only the nameToken has to match LanguageLoadStrings.
            string bodyName = "Bandit2Body";

            string skinName = "BanditEnlightenedDef";

            try
            {
                GameObject bandit2Body = BodyCatalog.FindBodyPrefab(bodyName);

                if (!bandit2Body)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator bandit2BodyModelLocator = bandit2Body.GetComponent<ModelLocator>();

                if (!bandit2BodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject bandit2Model = bandit2BodyModelLocator.modelTransform.gameObject;

                ModelSkinController bandit2ModelSkinController = bandit2Model ? bandit2Model.GetComponent<ModelSkinController>() : null;

                if (!bandit2ModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                // All seven renderer names below are searched in this one array, taken from the
                // whole Bandit model including inactive children.
                Renderer[] bandit2Renderers = bandit2Model.GetComponentsInChildren<Renderer>(true);

                Light[] bandit2Lights = bandit2Model.GetComponentsInChildren<Light>(true);



                var bandit2EnlightenedDef = ScriptableObject.CreateInstance<SkinDef>();

                var bandit2EnlightenedDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                bandit2EnlightenedDef.skinDefParams = bandit2EnlightenedDefParams;



                TryCatchThrow("Icon", () => bandit2EnlightenedDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/BanditEnlightenedDefIcon.png"));



                bandit2EnlightenedDef.name = skinName;

                bandit2EnlightenedDef.nameToken = "VALBENIX_SKIN_BANDITENLIGHTENEDDEF_NAME";

                bandit2EnlightenedDef.rootObject = bandit2Model;



                TryCatchThrow("Base Skins", () => bandit2EnlightenedDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", bandit2ModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => bandit2EnlightenedDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => bandit2EnlightenedDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Materials by element: body (0), arms (5) and accessories (6) use
                // MatInvertBandit2; coat (1) and hat (4) use MatInvertBanditCoat; shotgun (2) and
                // pistol (3) use MatInvertShotgun. A log entry reading "element: 4" therefore
                // means Bandit2HatMesh was not found.
                TryCatchThrow("Renderer Infos", () => bandit2EnlightenedDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertBandit2.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"Bandit2BodyMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "Bandit2BodyMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertBanditCoat.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"Bandit2CoatMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "Bandit2CoatMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertShotgun.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(2, "There is no renderer with the name \"BanditShotgunMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "BanditShotgunMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertShotgun.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(3, "There is no renderer with the name \"BanditPistolMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "BanditPistolMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertBanditCoat.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(4, "There is no renderer with the name \"Bandit2HatMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "Bandit2HatMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertBandit2.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(5, "There is no renderer with the name \"Bandit2ArmsMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "Bandit2ArmsMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatInvertBandit2.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(6, "There is no renderer with the name \"Bandit2AccessoriesMesh\"", bandit2Renderers.FirstOrDefault(r => r.name == "Bandit2AccessoriesMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => bandit2EnlightenedDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => bandit2EnlightenedDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => bandit2EnlightenedDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => bandit2EnlightenedDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the existing Bandit skins; for example, 2 existing skins become
                // 3, with Enlightened at index 2.
                Array.Resize(ref bandit2ModelSkinController.skins, bandit2ModelSkinController.skins.Length + 1);

                bandit2ModelSkinController.skins[bandit2ModelSkinController.skins.Length - 1] = bandit2EnlightenedDef;
            }
            catch (FieldException e)
            {
                // Like the other builders, the element index is logged only when a Throw helper
                // raised the failure; the seven renderer lookups are the most likely source for
                // this skin.
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Graphite skin for ToolbotBody. It and the three Toolbot builders after it
        /// find the same prefab and controller and differ only in config section, icon, token and
        /// material.
        /// </summary>
        private static void AddToolbotBodyMulTGraphiteSkin()
        {
            // The section MulTGraphite has no Def suffix, unlike most sections here; users toggle
            // the Enabled key under that section.
            if (!Instance.Config.Bind("MulTGraphite", "Enabled", true).Value)
                return;



            string bodyName = "ToolbotBody";

            string skinName = "MulTGraphite";

            try
            {
                GameObject toolbotBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!toolbotBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator toolbotBodyModelLocator = toolbotBody.GetComponent<ModelLocator>();

                if (!toolbotBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject toolbotModel = toolbotBodyModelLocator.modelTransform.gameObject;

                ModelSkinController toolbotModelSkinController = toolbotModel ? toolbotModel.GetComponent<ModelSkinController>() : null;

                if (!toolbotModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                // The Toolbot renderer array is collected fresh in each of the four Toolbot
                // builders, since each builder keeps its own locals.
                Renderer[] toolbotRenderers = toolbotModel.GetComponentsInChildren<Renderer>(true);

                Light[] toolbotLights = toolbotModel.GetComponentsInChildren<Light>(true);



                var mulTGraphiteDef = ScriptableObject.CreateInstance<SkinDef>();

                var mulTGraphiteDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                mulTGraphiteDef.skinDefParams = mulTGraphiteDefParams;



                TryCatchThrow("Icon", () => mulTGraphiteDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/MulTGraphiteIcon.png"));



                mulTGraphiteDef.name = skinName;

                mulTGraphiteDef.nameToken = "VALBENIX_SKIN_MULTGRAPHITE_NAME";

                mulTGraphiteDef.rootObject = toolbotModel;



                TryCatchThrow("Base Skins", () => mulTGraphiteDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", toolbotModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => mulTGraphiteDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => mulTGraphiteDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Two entries: ToolbotMesh at element 0 and RebarMesh at element 1, both with
                // MatToolBotGraphite.mat.
                TryCatchThrow("Renderer Infos", () => mulTGraphiteDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatToolBotGraphite.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "ToolbotMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatToolBotGraphite.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"RebarMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "RebarMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => mulTGraphiteDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => mulTGraphiteDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => mulTGraphiteDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => mulTGraphiteDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // As the first Toolbot skin to run, Graphite is appended right after the existing
                // skins; with 2 existing skins it lands at index 2.
                Array.Resize(ref toolbotModelSkinController.skins, toolbotModelSkinController.skins.Length + 1);

                toolbotModelSkinController.skins[toolbotModelSkinController.skins.Length - 1] = mulTGraphiteDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the PSG skin for ToolbotBody. It runs after Graphite, so when Graphite is
        /// enabled, the array it extends already holds one added skin.
        /// </summary>
        private static void AddToolbotBodyMulTPSGDefSkin()
        {
            if (!Instance.Config.Bind("MulTPSGDef", "Enabled", true).Value)
                return;



            string bodyName = "ToolbotBody";

            string skinName = "MulTPSGDef";

            try
            {
                GameObject toolbotBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!toolbotBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator toolbotBodyModelLocator = toolbotBody.GetComponent<ModelLocator>();

                if (!toolbotBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject toolbotModel = toolbotBodyModelLocator.modelTransform.gameObject;

                ModelSkinController toolbotModelSkinController = toolbotModel ? toolbotModel.GetComponent<ModelSkinController>() : null;

                if (!toolbotModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] toolbotRenderers = toolbotModel.GetComponentsInChildren<Renderer>(true);

                Light[] toolbotLights = toolbotModel.GetComponentsInChildren<Light>(true);



                var mulTPSGDef = ScriptableObject.CreateInstance<SkinDef>();

                var mulTPSGDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                mulTPSGDef.skinDefParams = mulTPSGDefParams;



                TryCatchThrow("Icon", () => mulTPSGDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/MulTPSGDefIcon.png"));



                mulTPSGDef.name = skinName;

                mulTPSGDef.nameToken = "VALBENIX_SKIN_MULTPSGDEF_NAME";

                mulTPSGDef.rootObject = toolbotModel;



                // skins[0] is still the first existing Toolbot skin even after Graphite's append,
                // because appends only add to the end.
                TryCatchThrow("Base Skins", () => mulTPSGDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", toolbotModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => mulTPSGDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => mulTPSGDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Same two Toolbot renderers as Graphite, both with matPSGToolbot.mat; a failure
                // at element 1 means RebarMesh was not found.
                TryCatchThrow("Renderer Infos", () => mulTPSGDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/matPSGToolbot.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "ToolbotMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/matPSGToolbot.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"RebarMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "RebarMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => mulTPSGDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => mulTPSGDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => mulTPSGDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => mulTPSGDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // With Graphite enabled and 2 existing skins, the array goes from 3 to 4 and PSG
                // takes index 3.
                Array.Resize(ref toolbotModelSkinController.skins, toolbotModelSkinController.skins.Length + 1);

                toolbotModelSkinController.skins[toolbotModelSkinController.skins.Length - 1] = mulTPSGDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Slateleaf skin for ToolbotBody, the third of the four Toolbot skins, with
        /// MatToolBotSlateLeaf.mat on both renderers.
        /// </summary>
        private static void AddToolbotBodyMulTSlateleafSkin()
        {
            // MulTSlateleaf, like MulTGraphite, has no Def suffix in its section name.
            if (!Instance.Config.Bind("MulTSlateleaf", "Enabled", true).Value)
                return;



            string bodyName = "ToolbotBody";

            string skinName = "MulTSlateleaf";

            try
            {
                GameObject toolbotBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!toolbotBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator toolbotBodyModelLocator = toolbotBody.GetComponent<ModelLocator>();

                if (!toolbotBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject toolbotModel = toolbotBodyModelLocator.modelTransform.gameObject;

                ModelSkinController toolbotModelSkinController = toolbotModel ? toolbotModel.GetComponent<ModelSkinController>() : null;

                if (!toolbotModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] toolbotRenderers = toolbotModel.GetComponentsInChildren<Renderer>(true);

                Light[] toolbotLights = toolbotModel.GetComponentsInChildren<Light>(true);



                var mulTSlateleafDef = ScriptableObject.CreateInstance<SkinDef>();

                var mulTSlateleafDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                mulTSlateleafDef.skinDefParams = mulTSlateleafDefParams;



                TryCatchThrow("Icon", () => mulTSlateleafDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/MulTSlateleafIcon.png"));



                mulTSlateleafDef.name = skinName;

                mulTSlateleafDef.nameToken = "VALBENIX_SKIN_MULTSLATELEAF_NAME";

                mulTSlateleafDef.rootObject = toolbotModel;



                TryCatchThrow("Base Skins", () => mulTSlateleafDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", toolbotModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => mulTSlateleafDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => mulTSlateleafDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Both entries use MatToolBotSlateLeaf.mat; element 0 is ToolbotMesh and element 1
                // is RebarMesh.
                TryCatchThrow("Renderer Infos", () => mulTSlateleafDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatToolBotSlateLeaf.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "ToolbotMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatToolBotSlateLeaf.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"RebarMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "RebarMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => mulTSlateleafDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => mulTSlateleafDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => mulTSlateleafDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => mulTSlateleafDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Its index depends on which earlier Toolbot skins are enabled: with 2 existing
                // skins and both earlier ones enabled, Slateleaf takes index 4.
                Array.Resize(ref toolbotModelSkinController.skins, toolbotModelSkinController.skins.Length + 1);

                toolbotModelSkinController.skins[toolbotModelSkinController.skins.Length - 1] = mulTSlateleafDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Smore skin for ToolbotBody, the last of the four Toolbot skins, with
        /// matToolBotSmore.mat on both renderers.
        /// </summary>
        private static void AddToolbotBodyMulTSmoreDefSkin()
        {
            if (!Instance.Config.Bind("MulTSmoreDef", "Enabled", true).Value)
                return;



            string bodyName = "ToolbotBody";

            string skinName = "MulTSmoreDef";

            try
            {
                GameObject toolbotBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!toolbotBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator toolbotBodyModelLocator = toolbotBody.GetComponent<ModelLocator>();

                if (!toolbotBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject toolbotModel = toolbotBodyModelLocator.modelTransform.gameObject;

                ModelSkinController toolbotModelSkinController = toolbotModel ? toolbotModel.GetComponent<ModelSkinController>() : null;

                if (!toolbotModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] toolbotRenderers = toolbotModel.GetComponentsInChildren<Renderer>(true);

                Light[] toolbotLights = toolbotModel.GetComponentsInChildren<Light>(true);



                var mulTSmoreDef = ScriptableObject.CreateInstance<SkinDef>();

                var mulTSmoreDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                mulTSmoreDef.skinDefParams = mulTSmoreDefParams;



                TryCatchThrow("Icon", () => mulTSmoreDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/MulTSmoreDefIcon.png"));



                mulTSmoreDef.name = skinName;

                mulTSmoreDef.nameToken = "VALBENIX_SKIN_MULTSMOREDEF_NAME";

                mulTSmoreDef.rootObject = toolbotModel;



                TryCatchThrow("Base Skins", () => mulTSmoreDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", toolbotModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => mulTSmoreDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => mulTSmoreDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Both entries use matToolBotSmore.mat, with the same renderer names and element
                // numbers as the other Toolbot skins.
                TryCatchThrow("Renderer Infos", () => mulTSmoreDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/matToolBotSmore.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"ToolbotMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "ToolbotMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/matToolBotSmore.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"RebarMesh\"", toolbotRenderers.FirstOrDefault(r => r.name == "RebarMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => mulTSmoreDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => mulTSmoreDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => mulTSmoreDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => mulTSmoreDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // With all four Toolbot skins enabled, this is the fourth append, so N existing
                // skins become N + 4 and Smore sits at index N + 3.
                Array.Resize(ref toolbotModelSkinController.skins, toolbotModelSkinController.skins.Length + 1);

                toolbotModelSkinController.skins[toolbotModelSkinController.skins.Length - 1] = mulTSmoreDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Minted skin for MageBody, gated by the ArtificerMintedDef entry, with
        /// MatMage.mat on the cape and main mesh.
        /// </summary>
        private static void AddMageBodyArtificerMintedDefSkin()
        {
            if (!Instance.Config.Bind("ArtificerMintedDef", "Enabled", true).Value)
                return;



            // The body is looked up as MageBody, while the skin, config section and token use the
            // ArtificerMintedDef naming.
            string bodyName = "MageBody";

            string skinName = "ArtificerMintedDef";

            try
            {
                GameObject mageBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!mageBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator mageBodyModelLocator = mageBody.GetComponent<ModelLocator>();

                if (!mageBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject mageModel = mageBodyModelLocator.modelTransform.gameObject;

                ModelSkinController mageModelSkinController = mageModel ? mageModel.GetComponent<ModelSkinController>() : null;

                if (!mageModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] mageRenderers = mageModel.GetComponentsInChildren<Renderer>(true);

                Light[] mageLights = mageModel.GetComponentsInChildren<Light>(true);



                var artificerMintedDef = ScriptableObject.CreateInstance<SkinDef>();

                var artificerMintedDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                artificerMintedDef.skinDefParams = artificerMintedDefParams;



                TryCatchThrow("Icon", () => artificerMintedDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/ArtificerMintedDefIcon.png"));



                artificerMintedDef.name = skinName;

                artificerMintedDef.nameToken = "VALBENIX_SKIN_ARTIFICERMINTEDDEF_NAME";

                artificerMintedDef.rootObject = mageModel;



                TryCatchThrow("Base Skins", () => artificerMintedDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", mageModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => artificerMintedDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => artificerMintedDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Element 0 is MageCapeMesh and element 1 is MageMesh; the cape comes first, so a
                // missing cape is reported as element 0.
                TryCatchThrow("Renderer Infos", () => artificerMintedDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatMage.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"MageCapeMesh\"", mageRenderers.FirstOrDefault(r => r.name == "MageCapeMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatMage.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"MageMesh\"", mageRenderers.FirstOrDefault(r => r.name == "MageMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => artificerMintedDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => artificerMintedDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => artificerMintedDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => artificerMintedDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the existing Mage skins; with 3 existing skins it lands at index
                // 3.
                Array.Resize(ref mageModelSkinController.skins, mageModelSkinController.skins.Length + 1);

                mageModelSkinController.skins[mageModelSkinController.skins.Length - 1] = artificerMintedDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Melon skin for LoaderBody: the mech mesh gets MatLoaderMec.mat and the two
        /// pilot renderers get Watermelon.blend.
        /// </summary>
        private static void AddLoaderBodyLoaderMelonDefSkin()
        {
            if (!Instance.Config.Bind("LoaderMelonDef", "Enabled", true).Value)
                return;



            string bodyName = "LoaderBody";

            string skinName = "LoaderMelonDef";

            try
            {
                GameObject loaderBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!loaderBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator loaderBodyModelLocator = loaderBody.GetComponent<ModelLocator>();

                if (!loaderBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject loaderModel = loaderBodyModelLocator.modelTransform.gameObject;

                ModelSkinController loaderModelSkinController = loaderModel ? loaderModel.GetComponent<ModelSkinController>() : null;

                if (!loaderModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] loaderRenderers = loaderModel.GetComponentsInChildren<Renderer>(true);

                Light[] loaderLights = loaderModel.GetComponentsInChildren<Light>(true);



                var loaderMelonDef = ScriptableObject.CreateInstance<SkinDef>();

                var loaderMelonDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                loaderMelonDef.skinDefParams = loaderMelonDefParams;



                TryCatchThrow("Icon", () => loaderMelonDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/LoaderMelonDefIcon.png"));



                loaderMelonDef.name = skinName;

                loaderMelonDef.nameToken = "VALBENIX_SKIN_LOADERMELONDEF_NAME";

                loaderMelonDef.rootObject = loaderModel;



                TryCatchThrow("Base Skins", () => loaderMelonDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", loaderModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => loaderMelonDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => loaderMelonDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Element 0 is LoaderMechMesh, and elements 1 and 2 are
                // PilotFemaleFoldedOverJumpsuit and PilotFemaleMesh. The renderer names must match
                // the model's child objects exactly.
                TryCatchThrow("Renderer Infos", () => loaderMelonDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatLoaderMec.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"LoaderMechMesh\"", loaderRenderers.FirstOrDefault(r => r.name == "LoaderMechMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/Watermelon.blend"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"PilotFemaleFoldedOverJumpsuit\"", loaderRenderers.FirstOrDefault(r => r.name == "PilotFemaleFoldedOverJumpsuit"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/Watermelon.blend"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(2, "There is no renderer with the name \"PilotFemaleMesh\"", loaderRenderers.FirstOrDefault(r => r.name == "PilotFemaleMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => loaderMelonDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => loaderMelonDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => loaderMelonDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => loaderMelonDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the existing Loader skins; for example, 2 existing skins become
                // 3, with Melon at index 2.
                Array.Resize(ref loaderModelSkinController.skins, loaderModelSkinController.skins.Length + 1);

                loaderModelSkinController.skins[loaderModelSkinController.skins.Length - 1] = loaderMelonDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Dying Star skin for MercBody, with separate materials for the body and the
        /// sword.
        /// </summary>
        private static void AddMercBodyMercenaryDyingstarDefSkin()
        {
            if (!Instance.Config.Bind("MercenaryDyingstarDef", "Enabled", true).Value)
                return;



            // The body is MercBody, while the skin and section are MercenaryDyingstarDef; the
            // displayed name comes from the token set in LanguageLoadStrings.
            string bodyName = "MercBody";

            string skinName = "MercenaryDyingstarDef";

            try
            {
                GameObject mercBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!mercBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator mercBodyModelLocator = mercBody.GetComponent<ModelLocator>();

                if (!mercBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject mercModel = mercBodyModelLocator.modelTransform.gameObject;

                ModelSkinController mercModelSkinController = mercModel ? mercModel.GetComponent<ModelSkinController>() : null;

                if (!mercModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] mercRenderers = mercModel.GetComponentsInChildren<Renderer>(true);

                Light[] mercLights = mercModel.GetComponentsInChildren<Light>(true);



                var mercenaryDyingstarDef = ScriptableObject.CreateInstance<SkinDef>();

                var mercenaryDyingstarDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                mercenaryDyingstarDef.skinDefParams = mercenaryDyingstarDefParams;



                TryCatchThrow("Icon", () => mercenaryDyingstarDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/MercenaryDyingstarDefIcon.png"));



                mercenaryDyingstarDef.name = skinName;

                mercenaryDyingstarDef.nameToken = "VALBENIX_SKIN_MERCENARYDYINGSTARDEF_NAME";

                mercenaryDyingstarDef.rootObject = mercModel;



                TryCatchThrow("Base Skins", () => mercenaryDyingstarDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", mercModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => mercenaryDyingstarDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => mercenaryDyingstarDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Element 0 is MercMesh with MatDying.mat, and element 1 is MercSwordMesh with
                // MatDyingSword.mat.
                TryCatchThrow("Renderer Infos", () => mercenaryDyingstarDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatDying.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"MercMesh\"", mercRenderers.FirstOrDefault(r => r.name == "MercMesh"))
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatDyingSword.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(1, "There is no renderer with the name \"MercSwordMesh\"", mercRenderers.FirstOrDefault(r => r.name == "MercSwordMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => mercenaryDyingstarDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => mercenaryDyingstarDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => mercenaryDyingstarDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => mercenaryDyingstarDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the existing Mercenary skins; for example, 4 existing skins
                // become 5, with Dying Star at index 4.
                Array.Resize(ref mercModelSkinController.skins, mercModelSkinController.skins.Length + 1);

                mercModelSkinController.skins[mercModelSkinController.skins.Length - 1] = mercenaryDyingstarDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Molten skin for EngiTurretBody. There is no config gate, so it is attempted
        /// on every catalog callback, and the Engineer skin later finds it by name.
        /// </summary>
        private static void AddEngiTurretBodyEngineerMoltenTurretDefSkin()
        {
            // This body name also appears as a string literal in the Engineer skin's minion
            // lookup, and the two must match.
            string bodyName = "EngiTurretBody";

            // The Engineer skin searches SkinCatalog for a skin whose object name equals this
            // string; renaming it here breaks that lookup and fails the Engineer skin's minion
            // field.
            string skinName = "EngineerMoltenTurretDef";

            try
            {
                GameObject engiTurretBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!engiTurretBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator engiTurretBodyModelLocator = engiTurretBody.GetComponent<ModelLocator>();

                if (!engiTurretBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject engiTurretModel = engiTurretBodyModelLocator.modelTransform.gameObject;

                ModelSkinController engiTurretModelSkinController = engiTurretModel ? engiTurretModel.GetComponent<ModelSkinController>() : null;

                if (!engiTurretModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] engiTurretRenderers = engiTurretModel.GetComponentsInChildren<Renderer>(true);

                Light[] engiTurretLights = engiTurretModel.GetComponentsInChildren<Light>(true);



                var engineerMoltenTurretDef = ScriptableObject.CreateInstance<SkinDef>();

                var engineerMoltenTurretDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                engineerMoltenTurretDef.skinDefParams = engineerMoltenTurretDefParams;



                TryCatchThrow("Icon", () => engineerMoltenTurretDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/EngineerMoltenTurretDefIcon.png"));



                engineerMoltenTurretDef.name = skinName;

                engineerMoltenTurretDef.nameToken = "VALBENIX_SKIN_ENGINEERMOLTENTURRETDEF_NAME";

                engineerMoltenTurretDef.rootObject = engiTurretModel;



                TryCatchThrow("Base Skins", () => engineerMoltenTurretDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", engiTurretModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => engineerMoltenTurretDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => engineerMoltenTurretDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // A single entry: EngiTurretMesh with MatEngiTurret.mat at element 0.
                TryCatchThrow("Renderer Infos", () => engineerMoltenTurretDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatEngiTurret.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"EngiTurretMesh\"", engiTurretRenderers.FirstOrDefault(r => r.name == "EngiTurretMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => engineerMoltenTurretDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => engineerMoltenTurretDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => engineerMoltenTurretDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => engineerMoltenTurretDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the turret's existing skins; with 1 existing skin it lands at
                // index 1.
                Array.Resize(ref engiTurretModelSkinController.skins, engiTurretModelSkinController.skins.Length + 1);

                engiTurretModelSkinController.skins[engiTurretModelSkinController.skins.Length - 1] = engineerMoltenTurretDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Builds the Molten skin for the walking turret, EngiWalkerTurretBody, with no config
        /// gate, like the stationary turret skin.
        /// </summary>
        private static void AddEngiWalkerTurretBodyEngineerMoltenTurretWalkerDefSkin()
        {
            string bodyName = "EngiWalkerTurretBody";

            // This name is matched by the Engineer skin's second minion skin replacement, reported
            // there as element 1.
            string skinName = "EngineerMoltenTurretWalkerDef";

            try
            {
                GameObject engiWalkerTurretBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!engiWalkerTurretBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator engiWalkerTurretBodyModelLocator = engiWalkerTurretBody.GetComponent<ModelLocator>();

                if (!engiWalkerTurretBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject engiWalkerTurretModel = engiWalkerTurretBodyModelLocator.modelTransform.gameObject;

                ModelSkinController engiWalkerTurretModelSkinController = engiWalkerTurretModel ? engiWalkerTurretModel.GetComponent<ModelSkinController>() : null;

                if (!engiWalkerTurretModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] engiWalkerTurretRenderers = engiWalkerTurretModel.GetComponentsInChildren<Renderer>(true);

                Light[] engiWalkerTurretLights = engiWalkerTurretModel.GetComponentsInChildren<Light>(true);



                var engineerMoltenTurretWalkerDef = ScriptableObject.CreateInstance<SkinDef>();

                var engineerMoltenTurretWalkerDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                engineerMoltenTurretWalkerDef.skinDefParams = engineerMoltenTurretWalkerDefParams;



                TryCatchThrow("Icon", () => engineerMoltenTurretWalkerDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/EngineerMoltenTurretWalkerDefIcon.png"));



                engineerMoltenTurretWalkerDef.name = skinName;

                engineerMoltenTurretWalkerDef.nameToken = "VALBENIX_SKIN_ENGINEERMOLTENTURRETWALKERDEF_NAME";

                engineerMoltenTurretWalkerDef.rootObject = engiWalkerTurretModel;



                TryCatchThrow("Base Skins", () => engineerMoltenTurretWalkerDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", engiWalkerTurretModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => engineerMoltenTurretWalkerDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => engineerMoltenTurretWalkerDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // Uses the same MatEngiTurret.mat as the stationary turret, on the single renderer
                // EngiWalkerTurretMesh.
                TryCatchThrow("Renderer Infos", () => engineerMoltenTurretWalkerDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatEngiTurret.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"EngiWalkerTurretMesh\"", engiWalkerTurretRenderers.FirstOrDefault(r => r.name == "EngiWalkerTurretMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => engineerMoltenTurretWalkerDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => engineerMoltenTurretWalkerDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                TryCatchThrow("Minion Skin Replacements", () => engineerMoltenTurretWalkerDefParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>());

                TryCatchThrow("Projectile Ghost Replacements", () => engineerMoltenTurretWalkerDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Appended after the walker turret's existing skins; with 1 existing skin it lands
                // at index 1.
                Array.Resize(ref engiWalkerTurretModelSkinController.skins, engiWalkerTurretModelSkinController.skins.Length + 1);

                engiWalkerTurretModelSkinController.skins[engiWalkerTurretModelSkinController.skins.Length - 1] = engineerMoltenTurretWalkerDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Builds the Molten skin for EngiBody. It is the only builder here with minion skin
        /// replacements: it links the two turret skins added just before it, so that turrets are
        /// given those skins.
        /// </summary>
        private static void AddEngiBodyEngineerMoltenDefSkin()
        {
            // Section EngineerMoltenDef gates only this skin and not the two turret skins.
            if (!Instance.Config.Bind("EngineerMoltenDef", "Enabled", true).Value)
                return;



            string bodyName = "EngiBody";

            string skinName = "EngineerMoltenDef";

            try
            {
                GameObject engiBody = BodyCatalog.FindBodyPrefab(bodyName);

                if (!engiBody)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");

                    return;
                }



                ModelLocator engiBodyModelLocator = engiBody.GetComponent<ModelLocator>();

                if (!engiBodyModelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");

                    return;
                }



                GameObject engiModel = engiBodyModelLocator.modelTransform.gameObject;

                ModelSkinController engiModelSkinController = engiModel ? engiModel.GetComponent<ModelSkinController>() : null;

                if (!engiModelSkinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");

                    return;
                }



                Renderer[] engiRenderers = engiModel.GetComponentsInChildren<Renderer>(true);

                Light[] engiLights = engiModel.GetComponentsInChildren<Light>(true);



                var engineerMoltenDef = ScriptableObject.CreateInstance<SkinDef>();

                var engineerMoltenDefParams = ScriptableObject.CreateInstance<SkinDefParams>();

                engineerMoltenDef.skinDefParams = engineerMoltenDefParams;



                TryCatchThrow("Icon", () => engineerMoltenDef.icon = assetBundle.LoadAsset<Sprite>("Assets/SkinMods/SmoreSkins/Icons/EngineerMoltenDefIcon.png"));



                engineerMoltenDef.name = skinName;

                engineerMoltenDef.nameToken = "VALBENIX_SKIN_ENGINEERMOLTENDEF_NAME";

                engineerMoltenDef.rootObject = engiModel;



                TryCatchThrow("Base Skins", () => engineerMoltenDef.baseSkins = new SkinDef[]
                {
                    ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", engiModelSkinController.skins, 0),
                });

                TryCatchThrow("Unlockable Name", () => engineerMoltenDef.unlockableDef = null);

                TryCatchThrow("Game Object Activations", () => engineerMoltenDefParams.gameObjectActivations = Array.Empty<SkinDefParams.GameObjectActivation>());

                // A single entry: EngiMesh with MatEngi.mat at element 0.
                TryCatchThrow("Renderer Infos", () => engineerMoltenDefParams.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SmoreSkins/MatEngi.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        ignoreOverlays = false,

                        renderer = ThrowIfNull(0, "There is no renderer with the name \"EngiMesh\"", engiRenderers.FirstOrDefault(r => r.name == "EngiMesh"))
                    },
                });

                TryCatchThrow("Mesh Replacements", () => engineerMoltenDefParams.meshReplacements = Array.Empty<SkinDefParams.MeshReplacement>());

                TryCatchThrow("Light Infos", () => engineerMoltenDefParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>());

                // Each MinionSkinReplacement pairs a turret body prefab with its Molten turret
                // skin. The skin is found by taking the body's index, failing with element 0 or 1
                // if that index is BodyIndex.None, and asking SkinCatalog for that body's skins.
                // The first skin whose object name equals the turret skin name is taken, and if
                // none matches, ThrowIfNull fails with the same element number. Either failure
                // rejects the whole "Minion Skin Replacements" field, so the Engineer skin is not
                // appended.
                TryCatchThrow("Minion Skin Replacements", () => engineerMoltenDefParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[]
                {
                    new SkinDefParams.MinionSkinReplacement()
                    {
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),

                        minionSkin = ThrowIfNull(0, "There is no skin with the name \"EngineerMoltenTurretDef\" for body \"EngiTurretBody\"",
                                                    SkinCatalog.FindSkinsForBody(ThrowIfEquals(0, "Body \"EngiTurretBody\" doesn't exist", BodyCatalog.FindBodyIndex("EngiTurretBody"), BodyIndex.None)).FirstOrDefault(s => s.name == "EngineerMoltenTurretDef"))
                    },
                    new SkinDefParams.MinionSkinReplacement()
                    {
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),

                        minionSkin = ThrowIfNull(1, "There is no skin with the name \"EngineerMoltenTurretWalkerDef\" for body \"EngiWalkerTurretBody\"",
                                                    SkinCatalog.FindSkinsForBody(ThrowIfEquals(1, "Body \"EngiWalkerTurretBody\" doesn't exist", BodyCatalog.FindBodyIndex("EngiWalkerTurretBody"), BodyIndex.None)).FirstOrDefault(s => s.name == "EngineerMoltenTurretWalkerDef"))
                    }
                });

                // The projectile ghost field comes after the minion field, so it is never reached
                // when a turret lookup fails.
                TryCatchThrow("Projectile Ghost Replacements", () => engineerMoltenDefParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>());



                // Runs only when both turret skins were found; with 2 existing Engineer skins,
                // Molten lands at index 2.
                Array.Resize(ref engiModelSkinController.skins, engiModelSkinController.skins.Length + 1);

                engiModelSkinController.skins[engiModelSkinController.skins.Length - 1] = engineerMoltenDef;
            }
            catch (FieldException e)
            {
                if (e.InnerException is ElementException re)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning($"Field causing issue: {e.Message}, element: {re.Index}");

                    InstanceLogger.LogWarning(re.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                    InstanceLogger.LogWarning("Field causing issue: " + e.Message);

                    InstanceLogger.LogError(e.InnerException);
                }
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");

                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Returns value unchanged unless it equals expected, in which case it throws an
        /// ElementException with the given index and message. This lets a lookup result be checked
        /// inline inside an object initializer, as the Engineer skin does with BodyIndex.None.
        /// </summary>
        private static TEnum ThrowIfEquals<TEnum>(int index, string message, TEnum value, TEnum expected) where TEnum : Enum
        {
            // Equals on the boxed enum compares both the type and the underlying value; with
            // expected set to BodyIndex.None, it catches a body name that FindBodyIndex did not
            // resolve.
            if (value.Equals(expected))
            {
                throw new ElementException(index, message);
            }
            else
            {
                // On success the value flows straight into the enclosing call, here
                // SkinCatalog.FindSkinsForBody.
                return value;
            }
        }

        /// <summary>
        /// Returns array[elementIndex] when the array exists and is long enough, and otherwise
        /// throws an ElementException tagged with index. index is the position reported in logs and
        /// elementIndex is the slot read; every call here passes 0 for both. A negative
        /// elementIndex passes the length test, and the indexer then throws
        /// IndexOutOfRangeException instead. A null element is returned as it is.
        /// </summary>
        private static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int elementIndex) where T : class
        {
            // Null is tested first so Length is never read on a null array; an array of 3 with
            // elementIndex 0 passes, while an empty array fails.
            if (array != null && array.Length > elementIndex)
            {
                return array[elementIndex];
            }
            else
            {
                throw new ElementException(index, message);
            }
        }

        /// <summary>
        /// Passes non-null values through, so a lookup can be checked inside an initializer.
        /// Because T is generic, != here is the plain reference comparison and not
        /// UnityEngine.Object's overloaded operator, so a destroyed Unity object that is not a true
        /// null passes.
        /// </summary>
        private static T ThrowIfNull<T>(int index, string message, T value) where T : class
        {
            if (value != null)
            {
                return value;
            }
            else
            {
                // index is the position of the entry being built, such as 1 for the second
                // RendererInfo, which the catch blocks log after the field label.
                throw new ElementException(index, message);
            }
        }

        /// <summary>
        /// Runs action and rewraps any exception it throws as a FieldException, whose message is
        /// the field label and whose inner exception is the original; this includes
        /// ElementExceptions from the Throw helpers. A null action does nothing, because of the
        /// null-conditional invoke.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                // No detail is lost: the builders' catch blocks read the label from e.Message and
                // the original failure from InnerException, including an ElementException's Index.
                throw new FieldException(message, e);
            }
        }



        private static void TryAddComponent<T>(GameObject obj) where T : Component
        {
            if (obj && !obj.GetComponent<T>())
            {
                obj.AddComponent<T>();
            }
        }



        /// <summary>
        /// Carries the field label as its message and the real failure as InnerException. Only
        /// TryCatchThrow creates it, and only the skin builders catch it.
        /// </summary>
        private class FieldException : Exception
        {
            public FieldException(string message, Exception innerException) : base(message, innerException) { }
        }



        /// <summary>
        /// Raised by the Throw helpers to mark which element of an array field failed; when it
        /// arrives wrapped in a FieldException, the catch logs Index next to the field label.
        /// </summary>
        private class ElementException : Exception
        {
            /// <summary>
            /// Position of the failing entry in the array being built, for example 2 for the third
            /// RendererInfo; it is set once, in the constructor, and is read-only after that.
            /// </summary>
            public int Index { get; }

            public ElementException(int index, string message) : base(message) => Index = index;
        }
    }
}
