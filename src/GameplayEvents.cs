/// <summary>
/// Gameplay events share a two-step contract. ActivateEvent applies the immediate effect, such as
/// recolouring the character or putting it in rainbow mode. ExecuteEvent applies the effect to a
/// given block, and block-based events do nothing when the block is null. Coin drop and grid change
/// need no block, so their activation simply calls ExecuteEvent. Every event passes true for
/// showInEventContainer.
/// </summary>
public abstract class BaseGameplayEvent
{
    public GameplayEventControl.eEventTypes eventType { get; private set; }
    public bool showInEventContainer { get; private set; }

    public BaseGameplayEvent(GameplayEventControl.eEventTypes eventType, bool showInEventContainer = true)
    {
        this.eventType = eventType;
        this.showInEventContainer = showInEventContainer;
    }

    public abstract void ActivateEvent();
    public abstract void ExecuteEvent(BaseBlockControl block = null);
}

public class ClearColorGameplayEvent : BaseGameplayEvent
{
    public ColorConfigurations.ColorConfig colorConfig { get; private set; }

    /// <summary>
    /// Activation tints the character with this colour, but execution clears the block's colour
    /// instead of applying it.
    /// </summary>
    public ClearColorGameplayEvent(ColorConfigurations.ColorConfig colorConfig) : base(GameplayEventControl.eEventTypes.ClearColor, true)
    {
        this.colorConfig = colorConfig;
    }

    public override void ActivateEvent()
    {
        CharacterControl.Instance.ColorizeCharacter(colorConfig.color);
    }

    public override void ExecuteEvent(BaseBlockControl block = null)
    {
        if (block != null)
        {
            GridControl.Instance.ClearBlockColor(block);
        }
    }
}

public class CoinDropGameplayEvent : BaseGameplayEvent
{
    public CoinDropGameplayEvent() : base(GameplayEventControl.eEventTypes.CoinDrop, true)
    {
    }

    public override void ActivateEvent()
    {
        // Activation performs the whole effect at once, with no block involved.
        ExecuteEvent(null);
    }

    public override void ExecuteEvent(BaseBlockControl block = null)
    {
        GameplayControl.Instance.DropCoin();
    }
}

public class ColorGameplayEvent : BaseGameplayEvent
{
    public ColorConfigurations.ColorConfig colorConfig { get; private set; }

    public ColorGameplayEvent(ColorConfigurations.ColorConfig colorConfig) : base(GameplayEventControl.eEventTypes.ColorChange, true)
    {
        this.colorConfig = colorConfig;
    }

    public override void ActivateEvent()
    {
        CharacterControl.Instance.ColorizeCharacter(colorConfig.color);
    }

    /// <summary>
    /// This override has no default for block, but calls made through a BaseGameplayEvent reference
    /// still get the base default of null.
    /// </summary>
    public override void ExecuteEvent(BaseBlockControl block)
    {
        if (block != null)
        {
            GridControl.Instance.ColorizeBlock(block, colorConfig);
        }
    }

    public override string ToString()
    {
        // Produces "ColorChange -> " followed by the tile type name.
        return eventType.ToString() + " -> " + colorConfig.tileType.ToString();
    }
}

public class GridConfigGameplayEvent : BaseGameplayEvent
{
    /// <summary>
    /// Uses the base default, so showInEventContainer is true.
    /// </summary>
    public GridConfigGameplayEvent() : base(GameplayEventControl.eEventTypes.GridConfigChange)
    {
    }

    public override void ActivateEvent()
    {
        ExecuteEvent(null);
    }

    public override void ExecuteEvent(BaseBlockControl block = null)
    {
        // GameplayControl takes precedence, and TutorialControl handles the switch only when there
        // is no gameplay instance.
        if (GameplayControl.Instance != null)
            GameplayControl.Instance.SelectNextGridConfig();
        else
            TutorialControl.Instance.SelectNextGridConfig();
    }
}

public class RainbowGameplayEvent : BaseGameplayEvent
{
    public RainbowGameplayEvent() : base(GameplayEventControl.eEventTypes.Rainbow, true)
    {
    }

    public override void ActivateEvent()
    {
        // Execution later applies the rainbow effect to the block the ball lands on.
        CharacterControl.Instance.SetRainbowColor();
    }

    public override void ExecuteEvent(BaseBlockControl block = null)
    {
        if (block != null)
        {
            GridControl.Instance.UseRainbow(block);
        }
    }
}
