/*
 * Holds the Portuguese user-facing texts for MEP validation as compile-time string constants.
 * These are fixed error and warning texts, format templates with numbered placeholders, and prefix
 * or suffix fragments meant to be joined with values. The validation region pairs a description of
 * each NBR 8160:1999 sizing criterion with its pass and fail texts for branches, fall pipes and
 * collectors.
 */
namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation
{
    /// <summary>
    /// Class with validation messages.
    /// </summary>
    internal static class ValidationMessages
    {
        #region Messages

        /// <summary>
        /// Both fragments end with a space so that pieces joined after them, such as a diameter
        /// value, stay separated; they carry no number themselves.
        /// </summary>
        public const string MSG_DIAMETER = "Diâmetro ";
        public const string MSG_MM = "mm ";

        #region Error Messages
        /// <summary>
        /// Messages to the warning dialog 
        /// </summary>
        public const string ERR_MSG_MANY_ELEMENTS_SELECTED = "Deixe selecionado apenas o elemento inicial do sistema.";
        public const string ERR_MSG_WRONG_TYPE_SELECTED = "A entidade selecionada deve ser uma tubulação ou conexão.";
        public const string ERR_MSG_CYCLE = "Sistema em ciclo!";
        public const string ERR_MSG_UNEXPECTED_ENTITY_TYPE = "Erro do sistema: Uma entidade possui uma categoria inesperada.";
        /// <summary>
        /// The two literals joined with + still form one constant, and the \n puts the example on
        /// its own line.
        /// </summary>
        public const string ERR_MSG_SOCKET_TYPE_MISMATCH = "Elementos foram conectados usando sockets de sistemas diferentes." +
                                                           "\nExemplo: tubo de esgoto conectado na entrada de água fria.";
        public const string ERR_MSG_NO_SOCKETS = "O elemento selecionado não possui conexões.";
        public const string ERR_MSG_NO_SYSTEM_CONNECTIONS = "O elemento selecionado não está conectado a um tipo de sistema que possue validações.";
        public const string ERR_MSG_NO_VALIDATORS = "Nenhuma validação definida.";
      
        public const string ERR_MSG_SYSTEM_INVALID = "O Sistema está vazio ou inválido.";
        public const string ERR_MSG_OPEN_SYSTEM = "O Sistema está aberto.";

        /// <summary>
        /// Ends in a trailing space with no closing punctuation, so it reads correctly only as a
        /// prefix followed by the equipment type text.
        /// </summary>
        public const string ERR_MSG_UHC_NOT_FOUND = "Não foi possível carregar a Unidade Hunter de Contribuição para o equipamento tipo ";

        /*Pressure*/
        public const string ERR_MSG_PRESSURE_FIRST_ITEM_INVALID = "Item inicial do sitema inválido";
        public const string ERR_MSG_DEFINE_SEGMETS = "Erro ao definir trechos do sistema";
        public const string ERR_MSG_ITEM_NOT_FOUND = "Item não encontrado";
        /// <summary>
        /// Template for string.Format: {0} receives the section (trecho) and {1} the speed limit,
        /// which is printed with no format specifier.
        /// </summary>
        public const string ERR_MSG_INVALID_SPEED_WATER = "Velocidade encontrada no trecho {0} está acima do valor estabelicido pela norma de {1} ms.";
        /// <summary>
        /// {1:0.00} prints the pressure rounded to two decimals and {2:0.0} prints the limit with
        /// one, using the current culture's decimal separator; for example, 9.876 and 10 print as
        /// 9.88 and 10.0.
        /// </summary>
        public const string ERR_MSG_INVALID_MIN_PRESSURE = "Pressão encontrada no trecho {0} - {1:0.00} é inferior à mínima estabelecida pela norma de {2:0.0} KPa.";

        public const string ERR_MSG_PARAM_NOT_FOUND = "Parâmetro não encontrado.";
        /*SUC_MSG*/
        public const string SUC_MSG_PRESSURE = "Pressão encontrada no trecho {0} - {1:0.00} está de acordo com à mínima estabelecida pela norma de {2:0.0} KPa.";
        public const string WAR_MSG_VALIDATION_ABORTED = "Validação foi abortada pelo usuário.";
        /*Messages*/
        public const string ERR_MSG_UHC_FALL_VALUE_NOT_FOUND = " não foi encontrado na tabela de dimensionamento de tubos de queda (tabela 6 da NBR 8160:1999).";
        public const string ERR_MSG_UHC_BRANCH_VALUE_NOT_FOUND = " não foi encontrado na tabela de dimensionamento de ramais de esgoto (tabela 5 da NBR 8160:1999).";
        public const string ERR_MSG_UHC_COLLETOR_VALUE_NOT_FOUND = " não foi encontrado na tabela de dimensionamento de subcoletores e coletor predial (tabela 7 da NBR 8160:1999).\nO coletor predial deve ter diâmetro nominal mínimo DN 100mm.";
        #endregion

        #region Validation Messages
        /// <summary>
        /// Each criterion has three texts: a description of the sizing method, then an _OK and an
        /// _ERROR variant for the result.
        /// </summary>
        public const string VALIDATION_UHC_BRANCH =
            "Os tubos dos ramais de esgoto foram dimensionados através do número máximo de unidades de Hunter de contribuição, tabela 5 da NBR 8160:1999.";

        public const string VALIDATION_UHC_BRANCH_OK =
            "O projeto do ramal de esgoto está de acordo com o critério do número máximo de unidades de Hunter de contribuição.";

        public const string VALIDATION_UHC_BRANCH_ERROR =
            "O projeto do ramal de esgoto NÃO está de acordo com o critério do número máximo de unidades de Hunter de contribuição, " +
            "o diâmetro da tubulação deverá ser alterado.";

        public const string VALIDATION_UHC_FALL =
            "Os tubos de queda foram dimensionados pela somatória das UHC, conforme valores indicados na tabela 6 da NBR 8160:1999.";

        public const string VALIDATION_UHC_FALL_OK =
            "O projeto está de acordo com o critério da somatória das UHC.";

        public const string VALIDATION_UHC_FALL_ERROR =
            "O projeto NÃO está de acordo com o critério da somatória das UHC, o diâmetro da tubulação deverá ser alterado.";

        /// <summary>
        /// Like the collector fragment above, this description repeats the DN 100mm minimum on a
        /// second line.
        /// </summary>
        public const string VALIDATION_UHC_COLLETOR =
            "O coletor predial e os subcoletores foram dimensionados pela somatória das UHC conforme os valores da tabela 7 da NBR 8160:1999." +
            "\nO coletor predial deve ter diâmetro nominal mínimo DN 100mm.";

        public const string VALIDATION_UHC_COLLETOR_OK =
            "O projeto do coletor predial está de acordo com o critério da somatória das UHC.";

        public const string VALIDATION_UHC_COLLECTOR_ERROR =
            "O projeto do coletor predial NÃO está de acordo com o critério da somatória das UHC, o diâmetro da tubulação deverá ser alterado.";

        #endregion



        #endregion
    }
}
