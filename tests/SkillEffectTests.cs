/*
 * Tests each skill effect by calling ValidEffect and InValidEffect directly on a target built by
 * Target. The two FightEvent record events are captured into lists, which become the expected
 * values. The listeners are added in the constructor and removed in Dispose. Because xUnit makes a
 * new instance for each test, m_kRecords and m_kStates hold only the current test's events.
 * Effects are built through reflection, so every effect type shares the same constructor shape.
 */
using System;
using System.Collections.Generic;
using Common;
using Xunit;

public class SkillEffectTests : IDisposable
{
    /// <summary>
    /// The last argument of each FightRecord_VaildSkillEffect event, such as the HP taken or
    /// healed, or a layer record.
    /// </summary>
    private readonly List<int> m_kRecords = new List<int>();
    private readonly List<(SKILL_EFFECT_TYPE, long)> m_kStates = new List<(SKILL_EFFECT_TYPE, long)>();
    /// <summary>
    /// Shared across tests with a fixed seed, so any chance draws run in the same order on every
    /// run.
    /// </summary>
    private static readonly Random m_kAlways = new Random(1);

    public SkillEffectTests()
    {
        EventLib.AddListener<long, FightRoleSkillItem, long, SKILL_RELEASE_TYPE, Config_SkillEffect_Object, int>(FightEvent.FightRecord_VaildSkillEffect, onRecord);
        EventLib.AddListener<SKILL_EFFECT_TYPE, long>(FightEvent.FightRecord_State, onState);
    }

    public void Dispose()
    {
        EventLib.RemoveListener<long, FightRoleSkillItem, long, SKILL_RELEASE_TYPE, Config_SkillEffect_Object, int>(FightEvent.FightRecord_VaildSkillEffect, onRecord);
        EventLib.RemoveListener<SKILL_EFFECT_TYPE, long>(FightEvent.FightRecord_State, onState);
    }

    private void onRecord(long iRelease, FightRoleSkillItem kItem, long iAttack, SKILL_RELEASE_TYPE kType, Config_SkillEffect_Object kObject, int iValue) => m_kRecords.Add(iValue);

    private void onState(SKILL_EFFECT_TYPE kType, long iLogicID) => m_kStates.Add((kType, iLogicID));

    /// <summary>
    /// Activator.CreateInstance needs a public constructor taking exactly these five argument
    /// types, or it throws MissingMethodException. The config comes from Config_SkillEffect by ID.
    /// </summary>
    private static T Effect<T>(int iConfigID) where T : SkillEffectBase => (T)Activator.CreateInstance(typeof(T), 100, Config_SkillEffect.Instance.Get(iConfigID), SKILL_RELEASE_TYPE.ACTIVE, 7L, 8L);

    /// <summary>
    /// Logic ID 55 is what state records report. There is one chanting ACTIVE action and one
    /// chanting ULTRAACTIVE action, and the null third entry must be skipped by every effect that
    /// walks the action list.
    /// </summary>
    private static FightRoleSkillItem Target(int iHP = 100) => new FightRoleSkillItem
    {
        m_iLogicID = 55,
        m_iCurrentHP = iHP,
        m_kSkillActionItemList =
        {
            new FightRoleSkillActionItem { m_kObject = new SkillActionConfig { iSkillReleaseType = (int)SKILL_RELEASE_TYPE.ACTIVE }, m_bIsChant = true },
            new FightRoleSkillActionItem { m_kObject = new SkillActionConfig { iSkillReleaseType = (int)SKILL_RELEASE_TYPE.ULTRAACTIVE }, m_bIsChant = true },
            null,
        },
    };

    [Fact]
    public void DecreaseHPTakesAgainEachTimeAndRecordsWhatWasTaken()
    {
        // Config 1 takes 30 per application. From 40 HP, the first call takes 30 and the second
        // only the 10 left, and each record holds the amount actually taken.
        var kEffect = Effect<SkillEffectDecreaseHP>(1);
        FightRoleSkillItem kItem = Target(40);
        kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
        kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
        Assert.Equal(0, kItem.m_iCurrentHP);
        Assert.Equal(new[] { 30, 10 }, m_kRecords);
    }

    [Fact]
    public void IncreaseHPHealsUnlessForbidCureWhichSendsTheStateRecord()
    {
        var kEffect = Effect<SkillEffectIncreaseHP>(2);
        FightRoleSkillItem kItem = Target(50);
        kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
        Assert.Equal(70, kItem.m_iCurrentHP);
        Assert.Equal(new[] { 20 }, m_kRecords);

        var kForbid = Effect<SkillEffectForbidCure>(2);
        // Applying the same instance a second time does not stack, so the layer stays at 1.
        kForbid.ValidEffect(kItem, 3, 10, m_kAlways);
        kForbid.ValidEffect(kItem, 3, 10, m_kAlways);
        Assert.Equal(1, kItem.m_iForbidCureLayer);
        // Under forbid-cure the heal leaves HP at 70 and sends no value record. The effect still
        // counts as valid, and it sends one ForbidCure state with the target's logic ID.
        kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
        Assert.Equal(70, kItem.m_iCurrentHP);
        Assert.True(kEffect.m_bValid);
        Assert.Equal(new[] { (SKILL_EFFECT_TYPE.ForbidCure, 55L) }, m_kStates);
        kForbid.InValidEffect(kItem);
        Assert.False(kItem.IsForbidCure);
    }

    [Fact]
    public void DodgeLoadsItsCountOnceOnActivation()
    {
        var kEffect = Effect<SkillEffectDodge>(3);
        kEffect.ValidEffect(Target(), 3, 10, m_kAlways);
        // The dodge count is loaded only on the first activation. After it is zeroed, the second
        // call does not reload it and records nothing.
        kEffect.m_iDodgeTimes = 0;
        kEffect.ValidEffect(Target(), 3, 10, m_kAlways);
        Assert.Equal(0, kEffect.m_iDodgeTimes);
        Assert.Equal(new[] { 2 }, m_kRecords);
    }

    [Fact]
    public void ChantBreaksFollowTheReleaseTypeEachEffectTargets()
    {
        FightRoleSkillItem kSilent = Target();
        // Silent ends the ACTIVE chant and leaves ULTRAACTIVE chanting. Disarm and Shackles do the
        // reverse, and Incapacitated ends both.
        Effect<SkillEffectSilent>(2).ValidEffect(kSilent, 3, 10, m_kAlways);
        Assert.Equal(new[] { false, true }, new[] { kSilent.m_kSkillActionItemList[0].m_bIsChant, kSilent.m_kSkillActionItemList[1].m_bIsChant });
        Effect<SkillEffectSilent>(2).ValidEffect(kSilent, 3, 10, m_kAlways);

        foreach (Func<SkillEffectBase> kMake in new Func<SkillEffectBase>[] { () => Effect<SkillEffectDisarm>(2), () => Effect<SkillEffectShackles>(2) })
        {
            FightRoleSkillItem kItem = Target();
            kMake().ValidEffect(kItem, 3, 10, m_kAlways);
            Assert.Equal(new[] { true, false }, new[] { kItem.m_kSkillActionItemList[0].m_bIsChant, kItem.m_kSkillActionItemList[1].m_bIsChant });
        }

        FightRoleSkillItem kAll = Target();
        Effect<SkillEffectIncapacitated>(2).ValidEffect(kAll, 3, 10, m_kAlways);
        Assert.Equal(new[] { false, false }, new[] { kAll.m_kSkillActionItemList[0].m_bIsChant, kAll.m_kSkillActionItemList[1].m_bIsChant });
        Effect<SkillEffectIncapacitated>(2).ValidEffect(kAll, 3, 10, m_kAlways);
        // In order: first Silent 1, second Silent on the same target −1, Disarm 1, Shackles 1,
        // first Incapacitated 1, second Incapacitated −1.
        Assert.Equal(new[] { 1, -1, 1, 1, 1, -1 }, m_kRecords);
    }

    [Fact]
    public void LayerEffectsAddOncePerInstanceAndRemoveTheirLayer()
    {
        FightRoleSkillItem kItem = Target();
        var kEffects = new SkillEffectBase[] { Effect<SkillEffectSilent>(2), Effect<SkillEffectDisarm>(2), Effect<SkillEffectShackles>(2), Effect<SkillEffectIncapacitated>(2), Effect<SkillEffectImmune>(2), Effect<SkillEffectForbidCure>(2) };
        Func<int[]> kLayers = () => new[] { kItem.m_iSilentLayer, kItem.m_iDisarmLayer, kItem.m_iShacklesLayer, kItem.m_iIncapacitatedLayer, kItem.m_iImmuneLayer, kItem.m_iForbidCureLayer };
        foreach (SkillEffectBase kEffect in kEffects)
        {
            kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
            // The second call on the same instance adds no layer. Every layer reads 1 after the
            // loop.
            kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
        }
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, kLayers());
        // A separate Immune instance does stack, raising the layer to 2. Invalidating the
        // originals then leaves exactly that one layer behind.
        Effect<SkillEffectImmune>(2).ValidEffect(kItem, 3, 10, m_kAlways);
        Assert.Equal(2, kItem.m_iImmuneLayer);
        foreach (SkillEffectBase kEffect in kEffects)
        {
            kEffect.InValidEffect(kItem);
            Assert.False(kEffect.m_bValid);
        }
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 0 }, kLayers());
    }

    [Fact]
    public void TauntAndInterveneOnlyRecordTheirActivationOnce()
    {
        FightRoleSkillItem kItem = Target();
        foreach (SkillEffectBase kEffect in new SkillEffectBase[] { Effect<SkillEffectTaunt>(2), Effect<SkillEffectIntervene>(2) })
        {
            kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
            // Re-applying does not record again, so each effect gives a single 20. Neither effect
            // changes HP.
            kEffect.ValidEffect(kItem, 3, 10, m_kAlways);
            Assert.True(kEffect.m_bValid);
            kEffect.InValidEffect(kItem);
            Assert.False(kEffect.m_bValid);
        }
        Assert.Equal(new[] { 20, 20 }, m_kRecords);
        Assert.Equal(100, kItem.m_iCurrentHP);
    }

    [Fact]
    public void CheckCanValidHoldsUpToItsTickAndDrawsItsChance()
    {
        var kEffect = Effect<SkillEffectTaunt>(4);
        // At tick 101 config 4 refuses, whatever the random source.
        Assert.False(kEffect.CheckCanValid(101, new Random(5)));
        var kRandom = new Random(5);
        var kSame = new Random(5);
        for (int i = 0; i < 20; i++)
            Assert.Equal(kSame.Next(0, 10000) < 5000, kEffect.CheckCanValid(100, kRandom));
        Assert.True(Effect<SkillEffectTaunt>(2).CheckCanValid(100, new Random(9)));
    }
}
