/*
 * Groups the document's straight grid lines into line-axis networks for export. Each grid not yet
 * used seeds a candidate that collects the grids crossing it and the grids parallel to it, then
 * drops the parallels that cross none of those. The candidate is split by crossing direction, and
 * the best sub-network in each direction is kept. The constructor runs the whole analysis, so
 * LineAxisArray is filled once construction returns. GridBuffList is the shared state: grids of
 * every accepted axis are added to it and later searches skip them. GetAssistAxisList then sorts
 * the grids that were left over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.AutoCAD.Geometry;
using RevitGeometryUtil;
using NORMERIXRevitAPI;
using Revit2GFCModel;

namespace Revit2GFCOperation
{
    public class AxisExporter
    {
        
        Document Doc;
        public List<GfcAxis> PolarAxisArray { get; set; }
        /// <summary>
        /// Accepted line axes, appended seed by seed in visiting order; GetAssistAxisList also
        /// reads their parallelogram extents.
        /// </summary>
        public List<GfcAxis> LineAxisArray { get; set; }

        /// <summary>
        /// Grids already taken into an accepted axis, matched by element Id; every seed and
        /// candidate loop skips them.
        /// </summary>
        List<Element> GridBuffList { get; set; }
        /// <summary>
        /// Every Grid element in the document; it is sorted in place before analysis, so seed order
        /// follows SortGridByLength.
        /// </summary>
        List<Element> GridList { get; set; }


        public AxisExporter(Document doc)
        {
            Doc = doc;
            PolarAxisArray = new List<GfcAxis>();
            LineAxisArray = new List<GfcAxis>();
            GridBuffList = new List<Element>();
            GridList = new FilteredElementCollector(doc).OfClass(typeof(Grid)).ToList();
            // Analysis needs GridList and GridBuffList to be ready, so it runs last here; callers
            // need no further call to get LineAxisArray.
            AnalysisLineAxisGridRawData();
        }

        private void AnalysisLineAxisGridRawData()
        {
            SortGridByLength sortGridHelper = new SortGridByLength();
            GridList.Sort(sortGridHelper.Compare);
            for(int i = 0; i < GridList.Count; ++i)
            {
                Element elem = GridList[i];
                Grid grid1 = elem as Grid;
                // A grid already used by an accepted axis never seeds another candidate.
                if (GridBuffList.Exists(x => x.Id == elem.Id))
                {
                    continue;
                }
                // Arc grids cannot seed a line axis.
                Line line = grid1.Curve as Line;
                if(null == line)
                {
                    continue;
                }
                GfcAxis tmp = new GfcAxis();
                tmp.GridType = AxisType.eLineAxis;
                // The seed goes into the parallel set first, so the parallel search's threshold of
                // two means the seed plus at least one other grid.
                tmp.Push_Back(grid1, GridArrayType.eParalle);
                // With fewer than two crossing grids the seed is abandoned before any parallel
                // search.
                if(!FindLineAxisIntersectCurve(tmp, grid1))
                {
                    continue;
                }

                if(!FindLineAxisParalleCurve(tmp, grid1))
                {
                    continue;
                }
                // Snapshot of every candidate grid, taken before pruning can remove parallels.
                List<Element> preList = new List<Element>();
                preList.AddRange(tmp.GetParalleGrids());
                preList.AddRange(tmp.GetIntersectionGrids());
                /*去掉和相交轴线不相交的平行轴线*/
                RemoveNotIntersectParallelGrid(tmp);

                // Checked again because pruning may have left fewer than two parallels.
                if(IsValidateLineAxis(tmp))
                {
                    List<GfcAxis> subAxisList = DecomposeAxis(tmp);
                    // This is empty when every direction family fails validation, or when
                    // GetMainAxis finds nothing or throws.
                    if(subAxisList.Count > 0)
                    {
                        LineAxisArray.AddRange(subAxisList);
                        // Marking these grids as used keeps later seeds from building overlapping
                        // axes out of them.
                        SetBufferList(subAxisList);
                        SetDiscardList(subAxisList, preList);
                    }
                    
                }
               
                
            }
        }


        /// <summary>
        /// Adds to the axis every unused straight grid, other than the seed, that crosses the seed.
        /// It returns true once at least two such grids are found.
        /// </summary>
        private bool FindLineAxisIntersectCurve(GfcAxis axisTmp, Grid gridTmp)
        {
            for(int i = 0; i < GridList.Count; ++i)
            {
               
                Element elemSubTmp = GridList[i];
                if(GridBuffList.Exists(x => x.Id == elemSubTmp.Id))
                {
                    continue;
                }
                Grid subGrid = elemSubTmp as Grid;

                if(subGrid.Id.IntegerValue == gridTmp.Id.IntegerValue)
                {
                    continue;
                }
                if(null == subGrid)
                {
                    if(!GridBuffList.Exists(x => x.Id == elemSubTmp.Id))
                    {
                        GridBuffList.Add(elemSubTmp);
                    }
                    continue;
                }

                // Only straight grids take part.
                if (subGrid.Curve.GetType() != typeof(Line))
                    continue;

                // Subset, Superset and Equal mean the two lines lie on top of each other, so they
                // are not counted as crossings. Parallel grids give Disjoint and fall through as
                // well. Only Overlap, a point intersection, is kept.
                SetComparisonResult result = gridTmp.Curve.Intersect(subGrid.Curve);

                if (result == SetComparisonResult.Subset
                    || result == SetComparisonResult.Superset
                    || result == SetComparisonResult.Equal)
                    continue;
                if (result == SetComparisonResult.Overlap)
                {
                    axisTmp.Push_Back(subGrid, GridArrayType.eIntersection);
                }
               
      

            }
            return axisTmp.Size(GridArrayType.eIntersection) >= 2;
        }


        /// <summary>
        /// Adds every unused straight grid, other than the seed, that GeometryUtil.IsParallel
        /// reports as parallel to the seed. A grid collinear with the seed can qualify here even
        /// though the crossing search skipped it. Returns false on null input or a non-line seed.
        /// </summary>
        private bool FindLineAxisParalleCurve(GfcAxis axisTmp, Grid gridTmp)
        {
            if (null == GridList || null == axisTmp || null == gridTmp || null == GridBuffList)
                return false;

            Line baseCurve = gridTmp.Curve as Line;
            if (null == baseCurve)
                return false;

            for (int i = 0; i < GridList.Count; ++i)
            {
                Element oElement = GridList[i];
                Grid oGridTmp = oElement as Grid;

                if (GridBuffList.Exists(x => x.Id == oElement.Id))
                {
                    continue;
                }
                if(oGridTmp.Id.IntegerValue == gridTmp.Id.IntegerValue)
                {
                    continue;
                }
                if (oGridTmp == null || oGridTmp.Curve as Line == null)
                    continue;

                Line curveTmp = oGridTmp.Curve as Line;

                if (null == curveTmp)
                {
                    continue;
                }

                if (GeometryUtil.IsParallel(curveTmp, baseCurve))
                {
                    axisTmp.Push_Back(oGridTmp, GridArrayType.eParalle);
                }
            }
            // The seed was pushed before this call, so the seed plus one parallel grid gives 2 and
            // passes.
            return axisTmp.Size(GridArrayType.eParalle) >= 2;
        }



        /// <summary>
        /// For an arc grid, collects the straight grids that have an endpoint within 0.001 of the
        /// arc centre and cross the arc. Returns true when at least two are found.
        /// </summary>
        private bool FindPolarAxisIntersectCurve(GfcAxis axis, List<Element> lineGridList, Grid arcGrid)
        {
            Arc arc = arcGrid.Curve as Arc;
            XYZ arcCenter = arc.Center;
            for (int i = 0; i < lineGridList.Count; ++i)
            {
                Grid lineGrid = lineGridList[i] as Grid;
                if (lineGrid.Curve.GetType() != typeof(Line))
                    continue;

                XYZ startPoint = lineGrid.Curve.GetEndPoint(0);
                XYZ endPoint = lineGrid.Curve.GetEndPoint(1);

                if (arcCenter.IsAlmostEqualTo(startPoint, 0.001) || arcCenter.IsAlmostEqualTo(endPoint, 0.001))
                {
                    SetComparisonResult rr = lineGrid.Curve.Intersect(arcGrid.Curve);
                    if (SetComparisonResult.Overlap == rr)
                    {
                        axis.Push_Back(lineGrid, GridArrayType.eIntersection);
                    }
                }
            }
            return axis.Size(GridArrayType.eIntersection) >= 2;
        }

        private bool IsValidateLineAxis(GfcAxis axis)
        {
            // A line axis needs at least two grids in each set.
            if (axis.Size(GridArrayType.eParalle) < 2 || axis.Size(GridArrayType.eIntersection) < 2)
            {
                return false;
            }
            return true;
        }

        private bool IsValidatePolarAxis(GfcAxis axis)
        {
            // The polar rule lowers the parallel minimum to one but still needs two crossing
            // grids.
            if (axis.Size(GridArrayType.eParalle) < 1 || axis.Size(GridArrayType.eIntersection) < 2)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Removes from the parallel set each grid that crosses none of the intersection grids; the
        /// intersection set is not changed. Removals are gathered first and applied after the scan,
        /// because removing inside the index loop would shift later entries and skip them.
        /// </summary>
        private void RemoveNotIntersectParallelGrid(GfcAxis axis)
        {
            List<Element> removeEleInAxis = new List<Element>();

            for (int i = 0; i < axis.Size(GridArrayType.eParalle); ++i)
            {
                Element pElem = axis.GetAt(i, GridArrayType.eParalle);
                Grid pGrid = pElem as Grid;
                bool isIntersect = false;
                for (int j = 0; j < axis.Size(GridArrayType.eIntersection); ++j)
                {
                    Element iElem = axis.GetAt(j, GridArrayType.eIntersection);
                    Grid iGrid = iElem as Grid;
                    SetComparisonResult result = pGrid.Curve.Intersect(iGrid.Curve);
                    if (result == SetComparisonResult.Overlap)
                    {
                        isIntersect = true;
                        break;
                    }
                }
                if (!isIntersect)
                {
                    removeEleInAxis.Add(pElem);
                }
            }

            foreach(var ele in removeEleInAxis)
            {
                Grid grid = ele as Grid;
                axis.RemoveGrid(grid, GridArrayType.eParalle);
            }

           

        }

        /// <summary>
        /// Picks the best single sub-network for one crossing direction. Parallel grids are grouped
        /// by how many intersection grids they cross. Each group is rebuilt, widened with other
        /// grids that cross all of it, validated, and compared with the current best. The returned
        /// list holds zero or one axis, because each accepted candidate either is the first or
        /// clears the list first.
        /// </summary>
        private List<GfcAxis> GetMainAxis(GfcAxis axis)
        {
            List<GfcAxis> rstAxisList = new List<GfcAxis>();


            // The key is how many intersection grids a parallel grid crosses; the value holds one
            // gene per crossing pair. Example: P1 and P2 each cross I1, I2 and I3, and P3 crosses
            // only I1. This gives {3: six pairs, 1: one pair}.
            Dictionary<int, List<AxisGene>> geneDic = new Dictionary<int, List<AxisGene>>();
            for (int index = 0; index < axis.Size(GridArrayType.eParalle); ++index)
            {
                Grid paras = axis.GetAt(index, GridArrayType.eParalle);
                List<AxisGene> geneArray = new List<AxisGene>();
                for (int j = 0; j < axis.Size(GridArrayType.eIntersection); ++j)
                {
                    Grid grid = axis.GetAt(j, GridArrayType.eIntersection);

                    IntersectionResultArray pResultArray = new IntersectionResultArray();
                    paras.Curve.Intersect(grid.Curve, out pResultArray);
                    // Any intersection point counts here, unlike the Overlap test used in the
                    // other checks.
                    if (null != pResultArray && pResultArray.Size > 0)
                    {
                        AxisGene gene = new AxisGene();
                        gene.paralleGrid = paras;
                        gene.intersectGrid = grid;
                        geneArray.Add(gene);
                    }
                }
                int count = geneArray.Count;
                // An existing key gets the pairs appended; a new key stores geneArray itself. A
                // parallel grid that crosses nothing makes key 0 with an empty list, and that
                // group is later skipped.
                if(geneDic.Keys.Contains(count))
                {
                    foreach (var v in geneArray)
                    {
                        geneDic[count].Add(v);
                    }
                }
                else
                {
                    geneDic.Add(geneArray.Count, geneArray);
                }
            }

            // maxAxis is the grid count and startPointDis the extent diagonal of the current best;
            // maxAxis 0 means nothing has been chosen yet.
            int maxAxis = 0;
            double startPointDis = 0;


            foreach(var v in geneDic)
            {
                List<Grid> paralleList = new List<Grid>();
                List<Grid> intersectList = new List<Grid>();

               

                // Distinct grids by Id; in the example, group 3 yields [P1, P2] and [I1, I2, I3].
                foreach (AxisGene oAxisGene in v.Value)
                {
                    if(!paralleList.Exists(x=>x.Id == oAxisGene.paralleGrid.Id))
                    {
                        paralleList.Add(oAxisGene.paralleGrid);
                    }
                    if(!intersectList.Exists(x=>x.Id == oAxisGene.intersectGrid.Id))
                    {
                        intersectList.Add(oAxisGene.intersectGrid);
                    }
                }
                
                int index = 0;
                // Keeps only the intersection grids that cross every parallel grid of the group.
                // The loop runs backwards so Remove does not shift entries still to be visited.
                for (int i = (intersectList.Count - 1); i >= 0; i--)
                {
                    Grid intersectTmp = intersectList[i] as Grid;
                    bool isAllVertical = true;
                    for (int j = 0; j < paralleList.Count; ++j)
                    {
                        Grid parallelTmp = paralleList[j] as Grid;

                        IntersectionResultArray pCindexArray = new IntersectionResultArray();
                        SetComparisonResult rstResult = intersectTmp.Curve.Intersect(parallelTmp.Curve, out pCindexArray);

                        if (SetComparisonResult.Overlap != rstResult)
                        {
                            intersectList.Remove(intersectTmp);
                            break;
                        }
                    }

                }


                if (paralleList.Count == 0 || intersectList.Count == 0)
                {
                    continue;
                }

                // The first members serve as direction references for the widening passes below.
                Grid refGridPara = paralleList.First(), refGridIntersec = intersectList.First();

                List<Element> paraNotCrossData = new List<Element>();
                List<Grid> paraNotCrossGrid = new List<Grid>();

                /*找和平行轴线平行的轴线*/
                foreach (Grid parallel in axis.GetParalleGrids())
                {
                    Grid gTmp = parallel;
                    // A parallel grid outside the group joins only if it is parallel to the
                    // reference and crosses every kept intersection grid. So P3 from the example
                    // stays out, since it crosses I1 only.
                    if (paralleList.Contains(parallel))
                        continue;
                    if(gTmp.Curve.GetType() != typeof(Line))
                    {
                        continue;
                    }

                    Line lineTmp = gTmp.Curve as Line;


                    if (!GeometryUtil.IsParallel(lineTmp, refGridPara.Curve))
                    {
                        continue;
                    }
                    bool isValid = true;
                    foreach (Grid grid in intersectList)
                    {
                        IntersectionResultArray pCindexArray = new IntersectionResultArray();
                        SetComparisonResult rstResult = grid.Curve.Intersect(lineTmp, out pCindexArray);

                        if (SetComparisonResult.Overlap != rstResult)
                        {
                            isValid = false;
                            break;
                        }
                    }
                    if(isValid)
                    {
                        paralleList.Add(gTmp);
                    }
                }

                 /*找和相交轴线平行的轴线*/
                foreach (Grid intersect in axis.GetIntersectionGrids())
                {
                    Grid gTmpIntersect = intersect;
                    if (intersectList.Contains(intersect))
                        continue;

                    if (gTmpIntersect.Curve.GetType() != typeof(Line))
                    {
                        continue;
                    }

                    Line lineTmpInterSect = gTmpIntersect.Curve as Line;


                    if (!GeometryUtil.IsParallel(lineTmpInterSect, refGridIntersec.Curve))
                    {
                        continue;
                    }
                    bool isValid = true;
                    // This is checked against the already widened parallel list, so an added
                    // intersection grid must also cross the parallels that were just admitted.
                    foreach (Grid grid in paralleList)
                    {
                        IntersectionResultArray pCindexArray = new IntersectionResultArray();
                        SetComparisonResult rstResult = grid.Curve.Intersect(lineTmpInterSect, out pCindexArray);

                        if (SetComparisonResult.Overlap != rstResult)
                        {
                            isValid = false;
                            break;
                        }
                    }
                    if (isValid)
                    {
                        intersectList.Add(gTmpIntersect);
                    }
                }


                /*比较获取的轴线的数量*/
                GfcAxis axisTmp = new GfcAxis(paralleList, intersectList, axis.GridType);


                bool isValidateAxis = false;

                // The axis type decides which minimum counts apply.
                if (axisTmp.GridType == AxisType.eLineAxis)
                {
                    isValidateAxis = IsValidateLineAxis(axisTmp);
                }
                else
                {
                    isValidateAxis = IsValidatePolarAxis(axisTmp);
                }

                if(!isValidateAxis)
                {
                    continue;
                }

                // The extent is computed only for line axes; other candidates compete by grid
                // count alone.
                XYZ min = null,  max = null;
                if(axisTmp.GridType == AxisType.eLineAxis)
                {

                    
                    AxisUtils.GetAxisExtent(axisTmp, ref min, ref max);
                }


                // The first valid candidate is taken as it stands.
                if (0 == maxAxis)
                {
                    if(null != min && null != max)
                    {
                        startPointDis = min.DistanceTo(max);
                    }
                   
                    maxAxis = paralleList.Count + intersectList.Count;
                    rstAxisList.Add(axisTmp);
                }
                else
                {
                    if(null != min && null != max)
                    {
                        // A larger extent diagonal wins outright.
                        if (min.DistanceTo(max) > startPointDis)
                        {
                            rstAxisList.Clear();
                            rstAxisList.Add(axisTmp);
                            startPointDis = min.DistanceTo(max);
                            maxAxis = paralleList.Count + intersectList.Count;
                        }
                        else if (startPointDis - min.DistanceTo(max) < 0.1)
                        {
                            // Near-equal extents fall back to grid count. Example: the best has
                            // diagonal 50.0 and 6 grids, and a candidate has 49.95 and 8 grids.
                            // The difference is 0.05 < 0.1 and 8 > 6, so the candidate replaces
                            // it. A candidate at 49.8 would be rejected whatever its count.
                            if (paralleList.Count + intersectList.Count > maxAxis)
                            {
                                rstAxisList.Clear();
                                rstAxisList.Add(axisTmp);
                                startPointDis = min.DistanceTo(max);
                                maxAxis = paralleList.Count + intersectList.Count;
                            }
                        }

                    }
                    else
                    {
                        // Without an extent, only a higher grid count can replace the current
                        // best.
                        if (paralleList.Count + intersectList.Count > maxAxis)
                        {
                            rstAxisList.Clear();
                            rstAxisList.Add(axisTmp);
                            startPointDis = min.DistanceTo(max);
                            maxAxis = paralleList.Count + intersectList.Count;
                        }
                    }

                   
                  
                }
            }

            return rstAxisList;
        }



        /// <summary>
        /// Splits the intersection grids into direction families: each grid joins the first family
        /// whose first member it is parallel to, otherwise it starts a new family. Each family is
        /// paired with the full parallel list, pruned and validated, and GetMainAxis picks its best
        /// sub-network. So the result holds at most one axis per family.
        /// </summary>
        private List<GfcAxis> DecomposeAxis(GfcAxis axis)
        {
            List<GfcAxis> rstAxisList = new List<GfcAxis>();
            List<Grid> parall = axis.GetParalleGrids();
            List<List<Grid>> subIntersectListArray = new List<List<Grid>>();
            List<Grid> intersect = axis.GetIntersectionGrids();
            foreach (Grid grid in intersect)
            {
                bool isAppend = false;
                Curve gridCurveTmp = grid.Curve;
                foreach (List<Grid> intersectList in subIntersectListArray)
                {
                    if (intersectList.Count < 1)
                        continue;
                    Grid refGrid = intersectList[0];
                    if (GeometryUtil.IsParallel(grid.Curve, refGrid.Curve))
                    {
                        intersectList.Add(grid);
                        isAppend = true;
                        break;
                    }
                }
                if (!isAppend)
                {
                    List<Grid> newIntersectList = new List<Grid>();
                    newIntersectList.Add(grid);
                    subIntersectListArray.Add(newIntersectList);
                }

            }

            foreach (List<Grid> subIntersectList in subIntersectListArray)
            {
                GfcAxis subAxis = new GfcAxis(parall, subIntersectList, AxisType.eLineAxis);

                RemoveNotIntersectParallelGrid(subAxis);
              
                if (IsValidateLineAxis(subAxis))
                {
                    String message = "";

                    // An exception inside GetMainAxis costs only this family; the other families
                    // are still processed.
                    try
                    {
                        List<GfcAxis> resultSubList = GetMainAxis(subAxis);
                        foreach(var v in resultSubList)
                        {
                            rstAxisList.Add(v);
                        }
                    }
                    catch(Exception e)
                    {
                      message  =  e.Message;
                    }

                }
            }
            return rstAxisList;
        }


        /// <summary>
        /// Adds every parallel and intersection grid of the given axes to GridBuffList, skipping
        /// Ids already present, so later seeds and searches ignore them.
        /// </summary>
        private void SetBufferList(List<GfcAxis> axises)
        {
            foreach(var axis in axises)
            {
                List<Grid> paralles = axis.GetParalleGrids();
                List<Grid> intersections = axis.GetIntersectionGrids();

                foreach(var axisTmp in paralles)
                {
                    if(!GridBuffList.Exists(x=>x.Id == axisTmp.Id))
                    {
                        GridBuffList.Add(axisTmp);
                    }
                }

                foreach (var axisTmp in intersections)
                {
                    if (!GridBuffList.Exists(x => x.Id == axisTmp.Id))
                    {
                        GridBuffList.Add(axisTmp);
                    }
                }
            }
        }

        private void SetDiscardList(List<GfcAxis> subAxisList, List<Element>preList)
        {
        }


        //辅助轴号处理

        public void GetAssistAxisList(ref List<Element> labelGrids, ref List<Element> unLabelGrids)
        {
            // labelGrids becomes every grid that is not in any accepted axis. unLabelGrids is only
            // appended to, never assigned, so the caller must pass an existing list.
            labelGrids = new List<Element>(GridList);
            foreach(Element element in GridBuffList)
            {
                if(labelGrids.Contains(element))
                {
                    labelGrids.Remove(element);
                }
            }

            // This is a working copy, so the labelGrids handed back still includes grids that
            // later turn out to lie inside an axis extent.
            List<Element> tmpLabelGrids = new List<Element>(labelGrids);

            // The loop runs backwards because matching grids are removed from the list being
            // indexed.
            for(int i = (tmpLabelGrids.Count - 1); i >=0; --i)
            {
                Grid grid = tmpLabelGrids[i] as Grid;
                if(null == grid)
                {
                    continue;
                }
                if(grid.Curve.GetType() != typeof(Line))
                {
                    continue;
                }
                foreach(var axis in LineAxisArray)
                {
                    try
                    {
                        // A grid is dropped only when both endpoints, converted from API units to
                        // millimetres, lie inside this axis's parallelogram extent; a grid with
                        // one end outside stays. An exception for one axis is ignored and treated
                        // as not containing the grid.
                        BoundBlock2d extent = axis.ParallelogramExtent;
                        if (extent.Contains(new Point2d(UnitConverter.CovertFromAPI(grid.Curve.GetEndPoint(0).X, "Millimeters"), UnitConverter.CovertFromAPI(grid.Curve.GetEndPoint(0).Y, "Millimeters")))
                            && extent.Contains(new Point2d(UnitConverter.CovertFromAPI(grid.Curve.GetEndPoint(1).X, "Millimeters"), UnitConverter.CovertFromAPI(grid.Curve.GetEndPoint(1).Y, "Millimeters"))))
                        {
                            tmpLabelGrids.Remove(grid);
                            break;
                        }
                    }
                    catch(Exception)
                    {
                    }
                }
            }


            /*1. 除去这些，留下来的辅助*/
            if(tmpLabelGrids.Count > 0)
            {

                // Each used grid that meets at least one remaining leftover grid goes into
                // unLabelGrids once; the break stops repeats when several leftovers meet the same
                // grid.
                foreach (var buffElem in GridBuffList)
                {
                    Grid buffGrid = buffElem as Grid;
                    if (null == buffGrid)
                    {
                        continue;
                    }

                    foreach(var label in tmpLabelGrids)
                    {
                        Grid labelGrid = label as Grid;
                        if(null == labelGrid)
                        {
                            continue;
                        }

                        IntersectionResultArray rstArray = new IntersectionResultArray();
                         SetComparisonResult rstSet = labelGrid.Curve.Intersect(buffGrid.Curve, out rstArray);

                        // Any intersection point is enough here, including a leftover grid that
                        // only touches an axis grid.
                        if (null != rstArray && rstArray.Size > 0)
                        {
                            unLabelGrids.Add(buffGrid);
                            break;
                        }
                    }

                }
            }





        }

    }
}
