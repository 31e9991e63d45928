namespace PELRIMEX.Interface.UI
{
    // Este interface serve para permitir marcar vários elementos de User Interface
    // com atributos de edição que são usados pela classe ProjectItemEditingAction
    // quando marcam os items como editar.
    public interface IEditable
    { 
        string Name { get; set; } 
        bool IsEditing { get; set; }
        /// <summary>
        /// Lets a caller check whether an element may be put into edit mode before it sets
        /// IsEditing.
        /// </summary>
        bool IsEditable();
    }
}
