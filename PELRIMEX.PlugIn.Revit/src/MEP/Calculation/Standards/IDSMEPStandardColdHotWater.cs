/*
 * Runs the water calculation command inside one transaction. It takes the start element by asking
 * the user to pick one when nothing is selected, or from a single preselected pipe or fitting,
 * then builds the connected system from it and validates it. The socket system type is always cold
 * water here, so the start's piping system type name must equal the cold-water constant, and the
 * cold-water validator is used. Errors are not thrown but collected in MEPValidation.
 */
using Autodesk.Revit.Exceptions;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.MEP.Generic;
using PELRIMEX.PlugIn.Revit.MEP.Utils;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    class IDSMEPStandardColdHotWater
    {
        public static void RunColdHotWater(Autodesk.Revit.UI.ExternalCommandData revit, IDSMEPValidation MEPValidation)
        {
            Autodesk.Revit.UI.Selection.Selection pSel = revit.Application.ActiveUIDocument.Selection;
            Autodesk.Revit.DB.Document pDoc = revit.Application.ActiveUIDocument.Document;

            // Commit is reached only if a calculation path finishes; every other early return leaves the
            // using block without committing, which discards the transaction.
            using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(pDoc, "Cálculo de Água Fria/quente"))
            {
                t.Start();

                // Fixed to the cold-water type for both selection paths.
                SocketSystemType kSocketSystemType = SocketSystemType.kSocketSystemColdWater;

                // No preselection: the user is prompted for the start element.
                if (pSel.Elements.Size == 0)
                {
                    try
                    {
                        // PipeFittingFilter limits what can be picked. Cancelling the pick throws
                        // OperationCanceledException, which the catch below turns into a return
                        // without commit.
                        Autodesk.Revit.DB.Reference rElementoPickado = revit.Application.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                                              new PipeFittingFilter(), "Selecione o tubo ou conexão onde a água fria/quente entra no sistema:");
                        Autodesk.Revit.DB.ElementId IDElementoPickado = rElementoPickado.ElementId;

                        IDSMEPConnectedObjectSystem pSystem = new IDSMEPConnectedObjectSystem(revit, IDElementoPickado, kSocketSystemType);
                        // The build result is not checked. ValidateSystem runs next and reports
                        // its own errors, such as an empty map.
                        pSystem.CreateSystemFromObject(MEPValidation);
                        pSystem.ValidateSystem(MEPValidation);

                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        return;
                    }
                }
                else if (pSel.Elements.Size == 1)
                {
                    // The body runs once, for the single selected element, and returns from the
                    // method either way.
                    foreach (Autodesk.Revit.DB.Element e in pSel.Elements)
                    {
                        if (IDSMEPUtils.AllowOnlyPipeAndFitting(e))
                        {
                            Autodesk.Revit.DB.ElementId IDElementoPickado = e.Id;
                            IDSMEPConnectedObjectSystem pSystem = new IDSMEPConnectedObjectSystem(revit, IDElementoPickado, kSocketSystemType);
                            pSystem.CreateSystemFromObject(MEPValidation);
                            pSystem.ValidateSystem(MEPValidation);
                            t.Commit();
                            return;
                        }
                        else
                        {
                            // A preselected element of another kind is reported and the
                            // transaction is left uncommitted.
                            MEPValidation.AddMessageValidation(new IDSMEPValidationResult("A entidade selecionada deve ser uma tubulação ou conexão.", ResultType.kMEPValidationResultError));
                            return;
                        }
                    }
                }
                else
                {
                    // Two or more selected elements are refused with an error.
                    MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Deixe selecionado apenas o elemento inicial do sistema.", ResultType.kMEPValidationResultError));
                    return;
                }


                t.Commit();
            }
        }
    }
}
