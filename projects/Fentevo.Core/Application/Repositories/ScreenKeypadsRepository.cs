/*
 * Loads, saves and deletes screen keypads together with their buttons and each button's actions;
 * these are stored as separate records, each linked upward by a Parent id. GetButons fills that
 * tree on read, Get(Controller) chooses a keypad from a controller's parameters, and
 * GetDisplayGrid derives grid arguments from the chosen keypad. Save writes parents before
 * children so each child can take its parent's id, then removes stored children missing from the
 * input. Delete works the other way round, children first.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using PelmeRia;


namespace Fentevo.Application.Repositories
{
    public class ScreenKeypadsRepository
    {
        public static List<ScrKeypad> GetAll()
        {
            var scrKeypads = FentevoObjectCollection<ScrKeypad>.GetAll();
            foreach (var scrKeypad in scrKeypads)
            {
                scrKeypad.Buttons = GetButons(scrKeypad.Id);
            }
            return scrKeypads;
        }

        public static ScrKeypad Get(int id)
        {
            var scrKeypad = FentevoObjectCollection<ScrKeypad>.GetIfSet(id);
            if (scrKeypad != null)
            {
                scrKeypad.Buttons = GetButons(scrKeypad.Id);
            }
            return scrKeypad;
        }

        public static ScrKeypad Get(Controller controller)
        {
            string paramModel = controller.GetParameterValue("KeypadModel");
            // Only a parsable, defined model equal to JHWS_USER goes on. Any other value,
            // including a missing parameter, yields null.
            if (!(Enum.TryParse(paramModel, out ScreenKeypadModels scrKeypadModel) && Enum.IsDefined(typeof(ScreenKeypadModels), scrKeypadModel) && scrKeypadModel == ScreenKeypadModels.JHWS_USER))
                return null;

            string paramCustomKeypadId = controller.GetParameterValue("CustomKeypadId");
            // A positive CustomKeypadId takes priority and loads the stored keypad. Only otherwise
            // is CustomKeypadFile looked up among the keypads held in
            // CodeksConfigManager.CustomKeypadFiles.
            if (int.TryParse(paramCustomKeypadId, out int keypadFileId) && keypadFileId > 0)
                return ScreenKeypadsRepository.Get(keypadFileId);

            string paramCustomKeypadFile = controller.GetParameterValue("CustomKeypadFile");
            if (!string.IsNullOrEmpty(paramCustomKeypadFile) && CodeksConfigManager.CustomKeypadFiles.TryGetValue(paramCustomKeypadFile, out ScrKeypad scrKeypad))
                return scrKeypad;

            return null;
        }

        private static List<ScrKeypadButton> GetButons(int keypadId)
        {
            // A keypad with no buttons gets an empty list instead of null, and so does each
            // button's Actions, so callers can iterate without checks.
            var buttons = FentevoObjectCollection<ScrKeypadButton>.GetByPropertyIfSet("Parent", keypadId) ?? new List<ScrKeypadButton>();
            foreach (var button in buttons)
            {
                button.Actions = FentevoObjectCollection<ScrKeypadButtonAction>.GetByPropertyIfSet("Parent", button.Id) ?? new List<ScrKeypadButtonAction>();
            }
            return buttons;
        }

        public static FentevoDisplayGrid GetDisplayGrid(Controller controller)
        {
            var keypad = Get(controller);

            if (keypad == null)
            {
                return new FentevoDisplayGrid(20, 4);
            }

            // With no keypad, or no button of ButtonType 3, the grid falls back to 20 and 4.
            // Otherwise the first such button's TextNum and CharCode become its arguments.
            var textButton = keypad.Buttons.FirstOrDefault(b => b.ButtonType == 3);

            if (textButton == null)
            {
                return new FentevoDisplayGrid(20, 4);
            }

            return new FentevoDisplayGrid(textButton.TextNum, textButton.CharCode);
        }

        public static int Save(int id, string name, ScreenResoluton displayRes, List<ScrKeypadButton> buttons)
        {
            // An unknown id creates a new keypad. Its Id is read after Save, so for a new keypad
            // that call must assign the id before the buttons can point to it through Parent.
            var keypad = FentevoObjectCollection<ScrKeypad>.GetIfSet(id) ?? new ScrKeypad();
            keypad.KeypadName = name;
            keypad.DisplayRes = displayRes;
            FentevoObjectCollection<ScrKeypad>.Save(keypad);
            foreach (var button in buttons)
            {
                // A button id with no stored record is reset to 0, so only ids that exist in
                // storage are kept. The same is done for each action below.
                button.Id = FentevoObjectCollection<ScrKeypadButton>.GetIfSet(button.Id) == null ? 0 : button.Id;
                button.Parent = keypad.Id;
                FentevoObjectCollection<ScrKeypadButton>.Save(button);
                foreach (var action in button.Actions)
                {
                    action.Id = FentevoObjectCollection<ScrKeypadButtonAction>.GetIfSet(action.Id) == null ? 0 : action.Id;
                    action.Parent = button.Id;
                    FentevoObjectCollection<ScrKeypadButtonAction>.Save(action);
                }
            }
            // Pruning runs after all saves, so the ids of the buttons and actions just written
            // match their stored rows. A stored button missing from the input is deleted with its
            // actions. For a kept button, only the stored actions missing from its Actions are
            // deleted. Example: with stored buttons 5 and 6 and an input holding only 5, button 6
            // and its actions are removed.
            foreach (var buttonInDb in FentevoObjectCollection<ScrKeypadButton>.GetByPropertyIfSet("Parent", keypad.Id))
            {
                var bi = buttons.FirstOrDefault(b => b.Id == buttonInDb.Id);
                if (bi == null)
                {
                    buttonInDb.Actions = FentevoObjectCollection<ScrKeypadButtonAction>.GetByPropertyIfSet("Parent", buttonInDb.Id) ?? new List<ScrKeypadButtonAction>();
                    FentevoObjectCollection<ScrKeypadButtonAction>.Delete(buttonInDb.Actions);
                    FentevoObjectCollection<ScrKeypadButton>.Delete(buttonInDb);
                }
                else
                {
                    foreach (var actionInDb in FentevoObjectCollection<ScrKeypadButtonAction>.GetByPropertyIfSet("Parent", buttonInDb.Id))
                    {
                        if (!bi.Actions.Any(a => a.Id == actionInDb.Id))
                        {
                            FentevoObjectCollection<ScrKeypadButtonAction>.Delete(actionInDb);
                        }
                    }
                }
            }
            return keypad.Id;
        }

        public static bool Delete(int id)
        {
            bool result = false;
            // Returns false for a non-positive id or a keypad that is not found. Otherwise it
            // deletes the actions, then the buttons, then the keypad itself, and returns true.
            if (id > 0)
            {
                ScrKeypad keyp = Get(id);
                if (keyp != null)
                {
                    foreach (var button in keyp.Buttons)
                    {
                        foreach (var action in button.Actions)
                        {
                            FentevoObjectCollection<ScrKeypadButtonAction>.Delete(action);
                        }
                        FentevoObjectCollection<ScrKeypadButton>.Delete(button);
                    }
                    FentevoObjectCollection<ScrKeypad>.Delete(keyp);
                    result = true;
                }
            }
            return result;
        }
    }
}
