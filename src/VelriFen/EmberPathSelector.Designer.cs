namespace VelriFen
{
    partial class EmberPathSelector
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmberPathSelector));
            this.myTreeImages = new DevExpress.Utils.ImageCollection(this.components);
            this.treeListEmber = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumnNode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumnType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.treeListColumnValue = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumnElement = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemTextEditString = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemSpinEditDouble = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemSpinEditInteger = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemComboBoxEnum = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBoxBoolean = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.popupMenuTree = new DevExpress.XtraBars.PopupMenu(this.components);
            this.iShowDescription = new DevExpress.XtraBars.BarCheckItem();
            this.iPrint = new DevExpress.XtraBars.BarButtonItem();
            this.iCopySelected = new DevExpress.XtraBars.BarButtonItem();
            this.iCopyAll = new DevExpress.XtraBars.BarButtonItem();
            this.barManagerTree = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.myTreeImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListEmber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditDouble)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxEnum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxBoolean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerTree)).BeginInit();
            this.SuspendLayout();
            // 
            // myTreeImages
            // 
            this.myTreeImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("myTreeImages.ImageStream")));
            this.myTreeImages.Images.SetKeyName(0, "node.png");
            this.myTreeImages.Images.SetKeyName(1, "node_offline.png");
            this.myTreeImages.Images.SetKeyName(2, "leaf.png");
            this.myTreeImages.Images.SetKeyName(3, "leaf_offline.png");
            this.myTreeImages.Images.SetKeyName(4, "IdfInt64.png");
            this.myTreeImages.Images.SetKeyName(5, "IdfDouble.png");
            this.myTreeImages.Images.SetKeyName(6, "IdfString.png");
            this.myTreeImages.Images.SetKeyName(7, "IdfBool.png");
            this.myTreeImages.Images.SetKeyName(8, "IdfDataType.png");
            this.myTreeImages.Images.SetKeyName(9, "IdfEnum.png");
            this.myTreeImages.Images.SetKeyName(10, "IdfArray.png");
            this.myTreeImages.Images.SetKeyName(11, "IdfBase.png");
            this.myTreeImages.Images.SetKeyName(12, "matrix.png");
            this.myTreeImages.Images.SetKeyName(13, "function.png");
            // 
            // treeListEmber
            // 
            this.treeListEmber.Appearance.Preview.FontStyleDelta = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
            this.treeListEmber.Appearance.Preview.Options.UseFont = true;
            this.treeListEmber.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnNode,
            this.treeListColumnType,
            this.treeListColumnValue,
            this.treeListColumnElement});
            this.treeListEmber.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListEmber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListEmber.Location = new System.Drawing.Point(0, 0);
            this.treeListEmber.Name = "treeListEmber";
            this.treeListEmber.OptionsBehavior.AllowBoundCheckBoxesInVirtualMode = true;
            this.treeListEmber.OptionsBehavior.AllowIncrementalSearch = true;
            this.treeListEmber.OptionsBehavior.ResizeNodes = false;
            this.treeListEmber.OptionsMenu.EnableColumnMenu = false;
            this.treeListEmber.OptionsMenu.EnableFooterMenu = false;
            this.treeListEmber.OptionsMenu.ShowAutoFilterRowItem = false;
            this.treeListEmber.OptionsPrint.PrintBandHeader = false;
            this.treeListEmber.OptionsPrint.PrintHorzLines = false;
            this.treeListEmber.OptionsPrint.PrintReportFooter = false;
            this.treeListEmber.OptionsPrint.PrintTreeButtons = false;
            this.treeListEmber.OptionsPrint.PrintVertLines = false;
            this.treeListEmber.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeListEmber.OptionsView.ShowHorzLines = false;
            this.treeListEmber.OptionsView.ShowIndentAsRowStyle = true;
            this.treeListEmber.OptionsView.ShowVertLines = false;
            this.treeListEmber.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPictureEdit,
            this.repositoryItemTextEditString,
            this.repositoryItemSpinEditDouble,
            this.repositoryItemSpinEditInteger,
            this.repositoryItemComboBoxEnum,
            this.repositoryItemComboBoxBoolean});
            this.treeListEmber.Size = new System.Drawing.Size(606, 574);
            this.treeListEmber.StateImageList = this.myTreeImages;
            this.treeListEmber.TabIndex = 1;
            this.treeListEmber.ToolTipController = this.toolTipController;
            this.treeListEmber.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.OnGetStateImage);
            this.treeListEmber.GetPreviewText += new DevExpress.XtraTreeList.GetPreviewTextEventHandler(this.OnGetPreviewText);
            this.treeListEmber.CustomNodeCellEditForEditing += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeListEmber_CustomNodeCellEditForEditing);
            this.treeListEmber.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.OnFocusedNodeChanged);
            this.treeListEmber.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.treeListEmber_ValidatingEditor);
            this.treeListEmber.ColumnButtonClick += new System.EventHandler(this.OnColumnButtonClicked);
            this.treeListEmber.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.OnCustomDrawNodeCell);
            this.treeListEmber.CustomDrawNodeCheckBox += new DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventHandler(this.OnCustomDrawNodeCheckBox);
            this.treeListEmber.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListEmber_ShowingEditor);
            this.treeListEmber.VirtualTreeGetChildNodes += new DevExpress.XtraTreeList.VirtualTreeGetChildNodesEventHandler(this.OnVirtualTreeGetChildNodes);
            this.treeListEmber.VirtualTreeGetCellValue += new DevExpress.XtraTreeList.VirtualTreeGetCellValueEventHandler(this.OnVirtualTreeGetCellValue);
            this.treeListEmber.VirtualTreeSetCellValue += new DevExpress.XtraTreeList.VirtualTreeSetCellValueEventHandler(this.OnVirtualTreeSetCellValue);
            this.treeListEmber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeListEmber_KeyDown);
            this.treeListEmber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // treeListColumnNode
            // 
            this.treeListColumnNode.Caption = "Node";
            this.treeListColumnNode.FieldName = "Node";
            this.treeListColumnNode.MinWidth = 52;
            this.treeListColumnNode.Name = "treeListColumnNode";
            this.treeListColumnNode.OptionsColumn.AllowEdit = false;
            this.treeListColumnNode.OptionsColumn.AllowMove = false;
            this.treeListColumnNode.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnNode.OptionsColumn.ReadOnly = true;
            this.treeListColumnNode.OptionsColumn.ShowInCustomizationForm = false;
            this.treeListColumnNode.OptionsColumn.ShowInExpressionEditor = false;
            this.treeListColumnNode.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
            this.treeListColumnNode.Visible = true;
            this.treeListColumnNode.VisibleIndex = 0;
            this.treeListColumnNode.Width = 444;
            // 
            // treeListColumnType
            // 
            this.treeListColumnType.AllowIncrementalSearch = false;
            this.treeListColumnType.Caption = "Type";
            this.treeListColumnType.ColumnEdit = this.repositoryItemPictureEdit;
            this.treeListColumnType.FieldName = "Type";
            this.treeListColumnType.Name = "treeListColumnType";
            this.treeListColumnType.OptionsColumn.AllowEdit = false;
            this.treeListColumnType.OptionsColumn.AllowFocus = false;
            this.treeListColumnType.OptionsColumn.AllowMove = false;
            this.treeListColumnType.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnType.OptionsColumn.AllowSort = false;
            this.treeListColumnType.OptionsColumn.FixedWidth = true;
            this.treeListColumnType.OptionsColumn.ReadOnly = true;
            this.treeListColumnType.OptionsColumn.ShowInCustomizationForm = false;
            this.treeListColumnType.OptionsColumn.ShowInExpressionEditor = false;
            this.treeListColumnType.Visible = true;
            this.treeListColumnType.VisibleIndex = 1;
            this.treeListColumnType.Width = 33;
            // 
            // repositoryItemPictureEdit
            // 
            this.repositoryItemPictureEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit.ErrorImage = null;
            this.repositoryItemPictureEdit.InitialImage = null;
            this.repositoryItemPictureEdit.Name = "repositoryItemPictureEdit";
            this.repositoryItemPictureEdit.NullText = " ";
            this.repositoryItemPictureEdit.ReadOnly = true;
            this.repositoryItemPictureEdit.ShowMenu = false;
            this.repositoryItemPictureEdit.ZoomAccelerationFactor = 1D;
            // 
            // treeListColumnValue
            // 
            this.treeListColumnValue.AllowIncrementalSearch = false;
            this.treeListColumnValue.Caption = "Value";
            this.treeListColumnValue.FieldName = "Value";
            this.treeListColumnValue.Name = "treeListColumnValue";
            this.treeListColumnValue.OptionsColumn.AllowMove = false;
            this.treeListColumnValue.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnValue.OptionsColumn.AllowSort = false;
            this.treeListColumnValue.OptionsColumn.ShowInCustomizationForm = false;
            this.treeListColumnValue.OptionsColumn.ShowInExpressionEditor = false;
            this.treeListColumnValue.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Bound;
            this.treeListColumnValue.Visible = true;
            this.treeListColumnValue.VisibleIndex = 2;
            this.treeListColumnValue.Width = 120;
            // 
            // treeListColumnElement
            // 
            this.treeListColumnElement.AllowIncrementalSearch = false;
            this.treeListColumnElement.Caption = "Element";
            this.treeListColumnElement.FieldName = "Element";
            this.treeListColumnElement.Name = "treeListColumnElement";
            this.treeListColumnElement.OptionsColumn.AllowEdit = false;
            this.treeListColumnElement.OptionsColumn.AllowFocus = false;
            this.treeListColumnElement.OptionsColumn.AllowMove = false;
            this.treeListColumnElement.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnElement.OptionsColumn.AllowSize = false;
            this.treeListColumnElement.OptionsColumn.AllowSort = false;
            this.treeListColumnElement.OptionsColumn.ReadOnly = true;
            this.treeListColumnElement.OptionsColumn.ShowInCustomizationForm = false;
            this.treeListColumnElement.OptionsColumn.ShowInExpressionEditor = false;
            // 
            // repositoryItemTextEditString
            // 
            this.repositoryItemTextEditString.AutoHeight = false;
            this.repositoryItemTextEditString.Name = "repositoryItemTextEditString";
            // 
            // repositoryItemSpinEditDouble
            // 
            this.repositoryItemSpinEditDouble.AutoHeight = false;
            this.repositoryItemSpinEditDouble.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEditDouble.Mask.EditMask = "n8";
            this.repositoryItemSpinEditDouble.Name = "repositoryItemSpinEditDouble";
            // 
            // repositoryItemSpinEditInteger
            // 
            this.repositoryItemSpinEditInteger.AutoHeight = false;
            this.repositoryItemSpinEditInteger.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEditInteger.IsFloatValue = false;
            this.repositoryItemSpinEditInteger.Mask.EditMask = "n0";
            this.repositoryItemSpinEditInteger.Name = "repositoryItemSpinEditInteger";
            // 
            // repositoryItemComboBoxEnum
            // 
            this.repositoryItemComboBoxEnum.AutoHeight = false;
            this.repositoryItemComboBoxEnum.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBoxEnum.Name = "repositoryItemComboBoxEnum";
            this.repositoryItemComboBoxEnum.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repositoryItemComboBoxBoolean
            // 
            this.repositoryItemComboBoxBoolean.AutoHeight = false;
            this.repositoryItemComboBoxBoolean.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBoxBoolean.Items.AddRange(new object[] {
            "True",
            "False"});
            this.repositoryItemComboBoxBoolean.Name = "repositoryItemComboBoxBoolean";
            this.repositoryItemComboBoxBoolean.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // toolTipController
            // 
            this.toolTipController.AutoPopDelay = 10000;
            this.toolTipController.CloseOnClick = DevExpress.Utils.DefaultBoolean.True;
            this.toolTipController.InitialDelay = 1000;
            this.toolTipController.KeepWhileHovered = true;
            this.toolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            // 
            // popupMenuTree
            // 
            this.popupMenuTree.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.iShowDescription),
            new DevExpress.XtraBars.LinkPersistInfo(this.iPrint, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.iCopySelected, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.iCopyAll)});
            this.popupMenuTree.Manager = this.barManagerTree;
            this.popupMenuTree.Name = "popupMenuTree";
            this.popupMenuTree.BeforePopup += new System.ComponentModel.CancelEventHandler(this.OnBeforePopup);
            // 
            // iShowDescription
            // 
            this.iShowDescription.Caption = "Show Description";
            this.iShowDescription.Id = 0;
            this.iShowDescription.Name = "iShowDescription";
            this.iShowDescription.ShortcutKeyDisplayString = "Ctrl+D";
            this.iShowDescription.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnShowDescription);
            // 
            // iPrint
            // 
            this.iPrint.Caption = "Print Tree";
            this.iPrint.Id = 1;
            this.iPrint.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iPrint.ImageOptions.Image")));
            this.iPrint.Name = "iPrint";
            this.iPrint.ShortcutKeyDisplayString = "Ctrl+P";
            this.iPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnPrintTree);
            // 
            // iCopySelected
            // 
            this.iCopySelected.Caption = "Copy selected Path to Clipboard";
            this.iCopySelected.Id = 3;
            this.iCopySelected.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iCopySelected.ImageOptions.Image")));
            this.iCopySelected.Name = "iCopySelected";
            this.iCopySelected.ShortcutKeyDisplayString = "Ctrl+C";
            this.iCopySelected.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCopySelected);
            // 
            // iCopyAll
            // 
            this.iCopyAll.Caption = "Copy all Paths to Clipboard";
            this.iCopyAll.Id = 2;
            this.iCopyAll.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iCopyAll.ImageOptions.Image")));
            this.iCopyAll.Name = "iCopyAll";
            this.iCopyAll.ShortcutKeyDisplayString = "Ctrl+X";
            this.iCopyAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCopyAll);
            // 
            // barManagerTree
            // 
            this.barManagerTree.DockControls.Add(this.barDockControlTop);
            this.barManagerTree.DockControls.Add(this.barDockControlBottom);
            this.barManagerTree.DockControls.Add(this.barDockControlLeft);
            this.barManagerTree.DockControls.Add(this.barDockControlRight);
            this.barManagerTree.Form = this;
            this.barManagerTree.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.iShowDescription,
            this.iPrint,
            this.iCopyAll,
            this.iCopySelected});
            this.barManagerTree.MaxItemId = 4;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManagerTree;
            this.barDockControlTop.Size = new System.Drawing.Size(606, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 574);
            this.barDockControlBottom.Manager = this.barManagerTree;
            this.barDockControlBottom.Size = new System.Drawing.Size(606, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManagerTree;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 574);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(606, 0);
            this.barDockControlRight.Manager = this.barManagerTree;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 574);
            // 
            // EmberPathSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeListEmber);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.MinimumSize = new System.Drawing.Size(380, 260);
            this.Name = "EmberPathSelector";
            this.Size = new System.Drawing.Size(606, 574);
            this.Load += new System.EventHandler(this.EmberPathSelector_Load);
            ((System.ComponentModel.ISupportInitialize)(this.myTreeImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListEmber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditDouble)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxEnum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxBoolean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerTree)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.Utils.ImageCollection myTreeImages;
        private DevExpress.XtraTreeList.TreeList treeListEmber;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnNode;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnValue;

        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnElement;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnType;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit;
        private DevExpress.Utils.ToolTipController toolTipController;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEditString;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEditDouble;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEditInteger;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxEnum;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBoxBoolean;
        private DevExpress.XtraBars.PopupMenu popupMenuTree;
        private DevExpress.XtraBars.BarCheckItem iShowDescription;
        private DevExpress.XtraBars.BarButtonItem iPrint;
        private DevExpress.XtraBars.BarButtonItem iCopySelected;
        private DevExpress.XtraBars.BarButtonItem iCopyAll;
        private DevExpress.XtraBars.BarManager barManagerTree;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
    }
}
