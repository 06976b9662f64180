using System.Collections.Generic;
using System.Linq;

using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

using PelmeRia;
using PelmeRia.Definitions;

namespace Fentevo.Application.Managers;

/// <summary>
/// The screen keypads and texts that SendUsersForPlaces sends to screen controllers: a custom
/// keypad (ScreenKeypadsRepository) becomes the controller's keypad, with its images and sounds
/// read from the keypad folders, and the TA keypad buttons become the controller's text buttons.
/// </summary>
public sealed partial class HardwareManager
{
    /// <summary>
    /// Number of texts before the text buttons.
    /// </summary>
    private const int FirstTextButtonIndex = 21;

    /// <summary>
    /// Drops the keypad images and sounds read for the last send (the cache the controllers'
    /// default keypads also read, Config.DefaultKeypadImages and DefaultKeypadSounds) and reads
    /// the keypad folders again, so files replaced since then go out.
    /// </summary>
    void ClearImageCache()
    {
        Config.DefaultKeypadImages = ScrKeypadImportHandler.GetFiles(CodeksConfigManager.KeypadImagesDirectory, "*");
        Config.DefaultKeypadSounds = ScrKeypadImportHandler.GetFiles(CodeksConfigManager.KeypadSoundsDirectory, "*");
    }

    ScrKeypad GetCustomScreenKeypad(Controller c)
    {
        return ScreenKeypadsRepository.Get(c);
    }

    /// <summary>
    /// The controller's custom keypad as the controller takes it; an empty keypad when it has
    /// none. Images and sounds are numbered from 1 in the order the buttons first name them (0 is
    /// none); the keypad-wide colours and the stream port are those of the first button.
    /// </summary>
    PelmeRiaScrKeypad SetupCustomScreenKeypads(Controller c)
    {
        var keypad = new PelmeRiaScrKeypad();
        ScrKeypad custom = GetCustomScreenKeypad(c);
        if (custom == null || custom.Buttons == null)
            return keypad;

        keypad.Resolution = custom.DisplayRes;
        var buttons = custom.Buttons.Where(b => !b.Hide).OrderBy(b => b.Position).ToList();
        var imageNames = buttons.SelectMany(b => new[] { b.ImageName, b.ImageAName, b.ImageBName, b.ImageCName }).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
        var soundNames = buttons.Select(b => b.SoundName).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
        keypad.ImageFiles = imageNames.Select(n => Config.DefaultKeypadImages.TryGetValue(n, out byte[] data) ? data : new byte[0]).ToList();
        keypad.SoundFiles = soundNames.Select(n => Config.DefaultKeypadSounds.TryGetValue(n, out byte[] data) ? data : new byte[0]).ToList();
        keypad.StreamIPAddresses = buttons.Select(b => b.IPAddress).Where(ip => !string.IsNullOrEmpty(ip)).Distinct().ToList();

        if (buttons.Count > 0)
        {
            keypad.HighlightColor = buttons[0].HighlightColor;
            keypad.StatusColor = buttons[0].StatusColor;
            keypad.PassiveColor = buttons[0].PassiveColor;
            keypad.Transparent = buttons[0].Transparent;
            keypad.StreamPortNumber = buttons[0].PortNumber;
        }

        int Number(List<string> names, string name) => string.IsNullOrEmpty(name) ? 0 : names.IndexOf(name) + 1;

        foreach (var b in buttons)
        {
            keypad.Buttons.Add(new PelmeRiaScrKeypadButton
            {
                ButtonText = b.ButtonText ?? string.Empty,
                FGColor = b.FGColor,
                TXTColor = b.TXTColor,
                BrdColor = b.BrdColor,
                ButtonType = b.ButtonType,
                Orientation = (ScreenKeypadOrientation)b.Orientation,
                Border = b.Border,
                PosX = b.PosX,
                PosY = b.PosY,
                LenX = b.LenX,
                LenY = b.LenY,
                TextNum = b.TextNum,
                CharCode = b.CharCode,
                KeyCode = b.KeyCode,
                BtnFunction = b.BtnFunction,
                TxtOffsetX = b.TxtOffsetX,
                TxtOffsetY = b.TxtOffsetY,
                FontPixelsX = b.FontPixelsX,
                FontPixelsY = b.FontPixelsY,
                FontThikness = b.FontThikness,
                CharSpacingX = b.CharSpacingX,
                CharSpacingY = b.CharSpacingY,
                NewKeypadLevel = b.NewKeypadLevel,
                KeypadLevel = b.KeypadLevel,
                EventNumber = b.EventNumber,
                // a macro button runs the macro under its number on this controller
                Parameter0 = b.MacroId > 0 ? MacrosRepository.MapGlobalMacroIdToLocalId(b.MacroId, c.Id) : b.OutputNumber,
                ImageNumber = Number(imageNames, b.ImageName),
                ImageANumber = Number(imageNames, b.ImageAName),
                ImageBNumber = Number(imageNames, b.ImageBName),
                ImageCNumber = Number(imageNames, b.ImageCName),
                SoundNumber = Number(soundNames, b.SoundName),
            });
        }
        return keypad;
    }

    /// <summary>
    /// The controller's texts: the first 21 are left empty, then one text per text button, the
    /// text of the TA keypad button with that key code (1 is the first text button), translated
    /// to the default language; a custom keypad button with that key code and a text of its own
    /// wins. Text buttons with no button show options.DefualtButtonText.
    /// </summary>
    List<string> PrepareTexts(PelmeRiaScrKeypad keypad, Controller c, ControllerSetDataOptions options)
    {
        var texts = Enumerable.Repeat(string.Empty, FirstTextButtonIndex).Concat(Enumerable.Repeat(options.DefualtButtonText, options.MaxTextButtons)).ToList();

        foreach (var button in TimetablesRepository.GetTranslatedKeypadButtons(CodeksConfigManager.codeksDefaultLanguage))
        {
            if (button.KeyCode >= 1 && button.KeyCode <= options.MaxTextButtons && !string.IsNullOrEmpty(button.ButtonText))
                texts[FirstTextButtonIndex - 1 + button.KeyCode] = button.ButtonText;
        }

        foreach (var button in keypad.Buttons)
        {
            if (button.KeyCode >= 1 && button.KeyCode <= options.MaxTextButtons && !string.IsNullOrEmpty(button.ButtonText))
                texts[FirstTextButtonIndex - 1 + button.KeyCode] = button.ButtonText;
        }
        return texts;
    }
}
