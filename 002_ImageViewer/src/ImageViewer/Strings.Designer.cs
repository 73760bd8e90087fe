namespace ImageViewer {
    using System;
    
    
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou reconstrua o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ImageViewer.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso de tipo de alta segurança.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Converte Audio de ATI -&gt; PNG.
        /// </summary>
        internal static string ACTION_ConvertATIToPNG {
            get {
                return ResourceManager.GetString("ACTION_ConvertATIToPNG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Converte Textura -&gt; PNG.
        /// </summary>
        internal static string ACTION_ConvertToPNG {
            get {
                return ResourceManager.GetString("ACTION_ConvertToPNG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Todos.
        /// </summary>
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Col :.
        /// </summary>
        internal static string Anim_Columns {
            get {
                return ResourceManager.GetString("Anim_Columns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Intervalo : [ Hz ].
        /// </summary>
        internal static string Anim_Interval {
            get {
                return ResourceManager.GetString("Anim_Interval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modo:.
        /// </summary>
        internal static string Anim_Mode {
            get {
                return ResourceManager.GetString("Anim_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Próxima.
        /// </summary>
        internal static string Anim_Next {
            get {
                return ResourceManager.GetString("Anim_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   de &lt;&gt;.
        /// </summary>
        internal static string Anim_ofX {
            get {
                return ResourceManager.GetString("Anim_ofX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &gt;.
        /// </summary>
        internal static string Anim_Play {
            get {
                return ResourceManager.GetString("Anim_Play", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Anterior.
        /// </summary>
        internal static string Anim_Prev {
            get {
                return ResourceManager.GetString("Anim_Prev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Lin :.
        /// </summary>
        internal static string Anim_Rows {
            get {
                return ResourceManager.GetString("Anim_Rows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Gravar.
        /// </summary>
        internal static string Anim_Save {
            get {
                return ResourceManager.GetString("Anim_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Você tem suficientes informações sobre a Sploder?.
        /// </summary>
        internal static string AppAbout {
            get {
                return ResourceManager.GetString("AppAbout", resourceCulture);
            }
        }
        
        internal static string AppCreator {
            get {
                return ResourceManager.GetString("AppCreator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Um visualizador de arquivos do disco As4. Edite imagens de pacotes de forma interativa com as
        ///   seguintes funções: edição de pixel, camada, EAX e muito mais. Extrair como PNG  do as4 Converter.
        /// </summary>
        internal static string AppDesc {
            get {
                return ResourceManager.GetString("AppDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Visualizador de DDS.
        /// </summary>
        internal static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   v1.2.0.
        /// </summary>
        internal static string AppVersion {
            get {
                return ResourceManager.GetString("AppVersion", resourceCulture);
            }
        }
        
        internal static string BE_DataBuffTypes {
            get {
                return ResourceManager.GetString("BE_DataBuffTypes", resourceCulture);
            }
        }
        
        internal static string BE_DataTypes {
            get {
                return ResourceManager.GetString("BE_DataTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cor de fundo.
        /// </summary>
        internal static string bgcolor {
            get {
                return ResourceManager.GetString("bgcolor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Aplicar.
        /// </summary>
        internal static string Cmd_Apply {
            get {
                return ResourceManager.GetString("Cmd_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cancelar.
        /// </summary>
        internal static string Cmd_Cancel {
            get {
                return ResourceManager.GetString("Cmd_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Converta em PNG.
        /// </summary>
        internal static string Cmd_Convert {
            get {
                return ResourceManager.GetString("Cmd_Convert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Converter para PNG.
        /// </summary>
        internal static string Cmd_ConvertATI {
            get {
                return ResourceManager.GetString("Cmd_ConvertATI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Converter para DDS.
        /// </summary>
        internal static string Cmd_ConvertToDDS {
            get {
                return ResourceManager.GetString("Cmd_ConvertToDDS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cópia.
        /// </summary>
        internal static string Cmd_Copy {
            get {
                return ResourceManager.GetString("Cmd_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copiar caminho completo.
        /// </summary>
        internal static string Cmd_CopyFullName {
            get {
                return ResourceManager.GetString("Cmd_CopyFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copiar itens da lista para a área de transferência.
        /// </summary>
        internal static string Cmd_CopyItems {
            get {
                return ResourceManager.GetString("Cmd_CopyItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copiar nome.
        /// </summary>
        internal static string Cmd_CopyName {
            get {
                return ResourceManager.GetString("Cmd_CopyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Padrão.
        /// </summary>
        internal static string Cmd_Default {
            get {
                return ResourceManager.GetString("Cmd_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Extrair...
        /// </summary>
        internal static string Cmd_Extract {
            get {
                return ResourceManager.GetString("Cmd_Extract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Está bem.
        /// </summary>
        internal static string Cmd_Ok {
            get {
                return ResourceManager.GetString("Cmd_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Restaurar.
        /// </summary>
        internal static string Cmd_Restore {
            get {
                return ResourceManager.GetString("Cmd_Restore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Salvar como....
        /// </summary>
        internal static string Cmd_SaveAs {
            get {
                return ResourceManager.GetString("Cmd_SaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Salvar imagem como....
        /// </summary>
        internal static string Cmd_SaveImageAs {
            get {
                return ResourceManager.GetString("Cmd_SaveImageAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Salvar frames como....
        /// </summary>
        internal static string Cmd_SaveLayersAs {
            get {
                return ResourceManager.GetString("Cmd_SaveLayersAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Selecionar tudo.
        /// </summary>
        internal static string Cmd_SelectAll {
            get {
                return ResourceManager.GetString("Cmd_SelectAll", resourceCulture);
            }
        }
        
        internal static string Col_Desc {
            get {
                return ResourceManager.GetString("Col_Desc", resourceCulture);
            }
        }
        
        internal static string Col_Effect {
            get {
                return ResourceManager.GetString("Col_Effect", resourceCulture);
            }
        }
        
        internal static string Col_ID {
            get {
                return ResourceManager.GetString("Col_ID", resourceCulture);
            }
        }
        
        internal static string Col_Name {
            get {
                return ResourceManager.GetString("Col_Name", resourceCulture);
            }
        }
        
        internal static string Col_Note {
            get {
                return ResourceManager.GetString("Col_Note", resourceCulture);
            }
        }
        
        internal static string Col_Title {
            get {
                return ResourceManager.GetString("Col_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens : &lt; em &gt;.
        /// </summary>
        internal static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cancelar.
        /// </summary>
        internal static string EDIT_Cancel {
            get {
                return ResourceManager.GetString("EDIT_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Excluir.
        /// </summary>
        internal static string EDIT_Delete {
            get {
                return ResourceManager.GetString("EDIT_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Selecionar tudo.
        /// </summary>
        internal static string EDIT_SelectAll {
            get {
                return ResourceManager.GetString("EDIT_SelectAll", resourceCulture);
            }
        }
        
        internal static string Extractor_Order {
            get {
                return ResourceManager.GetString("Extractor_Order", resourceCulture);
            }
        }
        
        internal static string Extractor_SortByRelease {
            get {
                return ResourceManager.GetString("Extractor_SortByRelease", resourceCulture);
            }
        }
        
        internal static string Extractor_SortInvert {
            get {
                return ResourceManager.GetString("Extractor_SortInvert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mundo.
        /// </summary>
        internal static string Extractor_Worlds {
            get {
                return ResourceManager.GetString("Extractor_Worlds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   : .
        /// </summary>
        internal static string Field_Separator {
            get {
                return ResourceManager.GetString("Field_Separator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Fechar.
        /// </summary>
        internal static string FILE_Close {
            get {
                return ResourceManager.GetString("FILE_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Commons.
        /// </summary>
        internal static string FILE_Commons {
            get {
                return ResourceManager.GetString("FILE_Commons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Configurações de caminho....
        /// </summary>
        internal static string FILE_ConfigPaths {
            get {
                return ResourceManager.GetString("FILE_ConfigPaths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Saída.
        /// </summary>
        internal static string FILE_Exit {
            get {
                return ResourceManager.GetString("FILE_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Language.
        /// </summary>
        internal static string FILE_Language {
            get {
                return ResourceManager.GetString("FILE_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Abrir.
        /// </summary>
        internal static string FILE_Open {
            get {
                return ResourceManager.GetString("FILE_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recents.
        /// </summary>
        internal static string FILE_Recents {
            get {
                return ResourceManager.GetString("FILE_Recents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Salvar.
        /// </summary>
        internal static string FILE_Save {
            get {
                return ResourceManager.GetString("FILE_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Salvar como....
        /// </summary>
        internal static string FILE_SaveAs {
            get {
                return ResourceManager.GetString("FILE_SaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Todos os arquivos|* * | Arquivo DST (* .dst) | * .dst.
        /// </summary>
        internal static string Filter_AllFiles {
            get {
                return ResourceManager.GetString("Filter_AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Arquivos da Custom (* .package) | * .package.
        /// </summary>
        internal static string Filter_CUSTOMFiles {
            get {
                return ResourceManager.GetString("Filter_CUSTOMFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens da Custom (* .dds * .png) | * .dds; * .png.
        /// </summary>
        internal static string Filter_CUSTOMImages {
            get {
                return ResourceManager.GetString("Filter_CUSTOMImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens DDS (* .dds) | * .dds.
        /// </summary>
        internal static string Filter_DDSImages {
            get {
                return ResourceManager.GetString("Filter_DDSImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens JPG (* .jpg) | * .jpg.
        /// </summary>
        internal static string Filter_JPGImages {
            get {
                return ResourceManager.GetString("Filter_JPGImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Arquivos do pacote (* .package) | * .package.
        /// </summary>
        internal static string Filter_Packages {
            get {
                return ResourceManager.GetString("Filter_Packages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens PNG (* .png) | * .png.
        /// </summary>
        internal static string Filter_PNGImages {
            get {
                return ResourceManager.GetString("Filter_PNGImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens RLE (* .rle) | * .rle.
        /// </summary>
        internal static string Filter_RLEImages {
            get {
                return ResourceManager.GetString("Filter_RLEImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Formato: &lt; DDS_FORMAT &gt;. Tamanho : &lt; TEX_SIZE &gt; &lt; PACK_TYPE &gt;.
        /// </summary>
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sobre....
        /// </summary>
        internal static string HELP_About {
            get {
                return ResourceManager.GetString("HELP_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remover Tamanho Customizado.
        /// </summary>
        internal static string Hint_RemoveCustomSize {
            get {
                return ResourceManager.GetString("Hint_RemoveCustomSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remover filtros.
        /// </summary>
        internal static string Hint_RemoveFilters {
            get {
                return ResourceManager.GetString("Hint_RemoveFilters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Clique direto para salvar como um novo arquivo do DST ou PNG!.
        /// </summary>
        internal static string Hint_RighClickToSave {
            get {
                return ResourceManager.GetString("Hint_RighClickToSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Nome da pesquisa | Nuance.
        /// </summary>
        internal static string Hint_Search {
            get {
                return ResourceManager.GetString("Hint_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Legenda.
        /// </summary>
        internal static string Icon_FormatCaption {
            get {
                return ResourceManager.GetString("Icon_FormatCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Permitido.
        /// </summary>
        internal static string Icon_FormatEnabled {
            get {
                return ResourceManager.GetString("Icon_FormatEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Geral.
        /// </summary>
        internal static string Icon_FormatGeneric {
            get {
                return ResourceManager.GetString("Icon_FormatGeneric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imagens : &lt; em &gt; | Largura : &lt; px &gt; | Altura : &lt; px &gt;.
        /// </summary>
        internal static string IDHint {
            get {
                return ResourceManager.GetString("IDHint", resourceCulture);
            }
        }
        
        internal static string ImageSize0 {
            get {
                return ResourceManager.GetString("ImageSize0", resourceCulture);
            }
        }
        
        internal static string ImageSize1 {
            get {
                return ResourceManager.GetString("ImageSize1", resourceCulture);
            }
        }
        
        internal static string ImageSize2 {
            get {
                return ResourceManager.GetString("ImageSize2", resourceCulture);
            }
        }
        
        internal static string ImageSize3 {
            get {
                return ResourceManager.GetString("ImageSize3", resourceCulture);
            }
        }
        
        internal static string ImageSize4 {
            get {
                return ResourceManager.GetString("ImageSize4", resourceCulture);
            }
        }
        
        internal static string ImageSize5 {
            get {
                return ResourceManager.GetString("ImageSize5", resourceCulture);
            }
        }
        
        internal static string ImageSize6 {
            get {
                return ResourceManager.GetString("ImageSize6", resourceCulture);
            }
        }
        
        internal static string ImageSize7 {
            get {
                return ResourceManager.GetString("ImageSize7", resourceCulture);
            }
        }
        
        internal static string ImageSize8 {
            get {
                return ResourceManager.GetString("ImageSize8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &lt;span class=&apos;info&apos;&gt;O idioma está alterado atualmente. &lt;a href=&apos;x:ask_restart&apos;&gt; Clique aqui &lt;/ a&gt; para reiniciar os aplicativos?&lt;/ span&gt;.
        /// </summary>
        internal static string LangChanged {
            get {
                return ResourceManager.GetString("LangChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Camada.
        /// </summary>
        internal static string layer {
            get {
                return ResourceManager.GetString("layer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Lista.
        /// </summary>
        internal static string List {
            get {
                return ResourceManager.GetString("List", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ação.
        /// </summary>
        internal static string menu_ACTION {
            get {
                return ResourceManager.GetString("menu_ACTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Editar.
        /// </summary>
        internal static string menu_EDIT {
            get {
                return ResourceManager.GetString("menu_EDIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Arquivo.
        /// </summary>
        internal static string menu_FILE {
            get {
                return ResourceManager.GetString("menu_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ajuda.
        /// </summary>
        internal static string menu_HELP {
            get {
                return ResourceManager.GetString("menu_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisar.
        /// </summary>
        internal static string menu_SEARCH {
            get {
                return ResourceManager.GetString("menu_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ferramentas.
        /// </summary>
        internal static string menu_TOOLS {
            get {
                return ResourceManager.GetString("menu_TOOLS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ver.
        /// </summary>
        internal static string menu_VIEW {
            get {
                return ResourceManager.GetString("menu_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mais.
        /// </summary>
        internal static string More {
            get {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        /// <summary>
        ///   O arquivo &lt; file_name &gt; ainda não foi salvo. Tem certeza de que deseja excluí-lo da lista?.
        /// </summary>
        internal static string Msg_FileNotSaved {
            get {
                return ResourceManager.GetString("Msg_FileNotSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Arquivo ainda não foi salvo.
        /// </summary>
        internal static string Msg_FileNotSaved_Title {
            get {
                return ResourceManager.GetString("Msg_FileNotSaved_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A pasta do jogo não existe. Tente mudar.
        /// </summary>
        internal static string Msg_GameConfigErrorFound {
            get {
                return ResourceManager.GetString("Msg_GameConfigErrorFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   O Ei não conseguiu encontrar o diretório do jogo.
        /// </summary>
        internal static string Msg_GameFolderNotFound {
            get {
                return ResourceManager.GetString("Msg_GameFolderNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A imagem &lt; file_name &gt; ainda não foi salvo. Tem certeza que deseja excluí-lo da lista.
        /// </summary>
        internal static string Msg_ImageNotSaved {
            get {
                return ResourceManager.GetString("Msg_ImageNotSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A imagem ainda não foi salvo.
        /// </summary>
        internal static string Msg_ImageNotSaved_Title {
            get {
                return ResourceManager.GetString("Msg_ImageNotSaved_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Uma ou mais imagens &lt; file_name &gt; ainda não foram salvas. Tem certeza de que deseja excluí-los da lista?.
        /// </summary>
        internal static string Msg_ImagesNotSaved {
            get {
                return ResourceManager.GetString("Msg_ImagesNotSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Nome.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Opções.
        /// </summary>
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recobrir.
        /// </summary>
        internal static string overlay {
            get {
                return ResourceManager.GetString("overlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Base.
        /// </summary>
        internal static string Pack_BASE {
            get {
                return ResourceManager.GetString("Pack_BASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Expansão.
        /// </summary>
        internal static string Pack_EXPANSION {
            get {
                return ResourceManager.GetString("Pack_EXPANSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Livre.
        /// </summary>
        internal static string Pack_FREE {
            get {
                return ResourceManager.GetString("Pack_FREE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Jogo.
        /// </summary>
        internal static string Pack_GAME {
            get {
                return ResourceManager.GetString("Pack_GAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Itens de jogo.
        /// </summary>
        internal static string Pack_STUFF {
            get {
                return ResourceManager.GetString("Pack_STUFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Automático.
        /// </summary>
        internal static string Path_Auto {
            get {
                return ResourceManager.GetString("Path_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Este é o caminho principal do TS4Explorer para acessar as árvores do seu jogo.\n A pasta do jogo e a pasta Documents são fonte para varrer programas DLC e Mod. Não há necessidade de os diretórios do jogo estar lá. Se estiver em branco ou parar de trabalhar, o programa tentará localizar. Quando o programa finalmente localizar esses caminhos, eles serão preenchidos aqui automaticamente. Se você necessita redefinir estes caminhos manualmente, basta copiar o local do sombreamento do Windows Explorer no campo de entrada correspondente. Não escreva caminhos diretamente na mão, a menos que você conheça o que está fazendo.
        /// </summary>
        internal static string Path_Description {
            get {
                return ResourceManager.GetString("Path_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pasta do jogo.
        /// </summary>
        internal static string Path_InstallDir {
            get {
                return ResourceManager.GetString("Path_InstallDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Configurações de caminhos para The Sims 4.
        /// </summary>
        internal static string Path_Instruction {
            get {
                return ResourceManager.GetString("Path_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localização dos seus dados do jogo de...
        /// </summary>
        internal static string Path_Locale {
            get {
                return ResourceManager.GetString("Path_Locale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Automático.
        /// </summary>
        internal static string Preview_Auto {
            get {
                return ResourceManager.GetString("Preview_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Formato: &lt;texto&gt; | Largura: &lt;texto&gt; | Altura: &lt;texto&gt;.
        /// </summary>
        internal static string Preview_Format {
            get {
                return ResourceManager.GetString("Preview_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Limpar lista.
        /// </summary>
        internal static string Recents_Clear {
            get {
                return ResourceManager.GetString("Recents_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Editar lista....
        /// </summary>
        internal static string Recents_Edit {
            get {
                return ResourceManager.GetString("Recents_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Nenhum encontrado.
        /// </summary>
        internal static string Recents_empty {
            get {
                return ResourceManager.GetString("Recents_empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Restaurado.
        /// </summary>
        internal static string restaured {
            get {
                return ResourceManager.GetString("restaured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Formato.
        /// </summary>
        internal static string SEARCH_Format {
            get {
                return ResourceManager.GetString("SEARCH_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tamanho.
        /// </summary>
        internal static string SEARCH_Size {
            get {
                return ResourceManager.GetString("SEARCH_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Contagem de textura.
        /// </summary>
        internal static string SEARCH_TextureCount {
            get {
                return ResourceManager.GetString("SEARCH_TextureCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tipo.
        /// </summary>
        internal static string SEARCH_Type {
            get {
                return ResourceManager.GetString("SEARCH_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tamanho:.
        /// </summary>
        internal static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Erro.
        /// </summary>
        internal static string State_Error {
            get {
                return ResourceManager.GetString("State_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Não encontrado.
        /// </summary>
        internal static string State_NotFound {
            get {
                return ResourceManager.GetString("State_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pronto.
        /// </summary>
        internal static string State_Ready {
            get {
                return ResourceManager.GetString("State_Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Itens de &lt; em &gt; encontrado.
        /// </summary>
        internal static string Status_XItemsFound {
            get {
                return ResourceManager.GetString("Status_XItemsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Escuro.
        /// </summary>
        internal static string Theme_Dark {
            get {
                return ResourceManager.GetString("Theme_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Padrão.
        /// </summary>
        internal static string Theme_Default {
            get {
                return ResourceManager.GetString("Theme_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Efeitos extratos....
        /// </summary>
        internal static string TOOLS_ExtractBuffs {
            get {
                return ResourceManager.GetString("TOOLS_ExtractBuffs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pacotes extratos....
        /// </summary>
        internal static string TOOLS_ExtractPacks {
            get {
                return ResourceManager.GetString("TOOLS_ExtractPacks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Localizar imagens de capa.
        /// </summary>
        internal static string TOOLS_FindCovers {
            get {
                return ResourceManager.GetString("TOOLS_FindCovers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tipo:.
        /// </summary>
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Detalhes.
        /// </summary>
        internal static string View_Details {
            get {
                return ResourceManager.GetString("View_Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ícones grandes.
        /// </summary>
        internal static string View_LargeIcons {
            get {
                return ResourceManager.GetString("View_LargeIcons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tema.
        /// </summary>
        internal static string VIEW_Theme {
            get {
                return ResourceManager.GetString("VIEW_Theme", resourceCulture);
            }
        }
    }
}
